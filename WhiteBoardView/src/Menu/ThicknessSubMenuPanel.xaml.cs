/*
 * A submenu panel holding three thickness buttons; GetMenuButtons returns them in order 1, 2, 3 as
 * a fresh array on each call.
 */
using System.Windows;
using System.Windows.Controls;

namespace WhiteBoard.View.Menu
{
    /// <summary>
    /// ThicknessSubMenuPanel.xaml の相互作用ロジック
    /// </summary>
    partial class ThicknessSubMenuPanel : UserControl
    {
        public ThicknessSubMenuPanel()
        {
            InitializeComponent();
        }

        public MenuButtonBase[] GetMenuButtons()
        {
            return new MenuButtonBase[] { ThicknessButton1, ThicknessButton2, ThicknessButton3 };
        }
    }
}
