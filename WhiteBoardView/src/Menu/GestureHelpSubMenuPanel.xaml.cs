/*
 * Code-behind for the gesture help sub-menu, exposing its single GestureHelpButton as a
 * one-element array, the same shape BackgroundColorSubMenuPanel returns.
 */
using System.Windows.Controls;
using WhiteBoard.Model.Utility;

namespace WhiteBoard.View.Menu
{
    /// <summary>
    /// GestureHelpSubMenuPanel.xaml の相互作用ロジック
    /// </summary>
    internal partial class GestureHelpSubMenuPanel : UserControl
    {
        public GestureHelpSubMenuPanel()
        {
            InitializeComponent();
        }

        public MenuButtonBase[] GetMenuButtons()
        {
            return new MenuButtonBase[] { this.GestureHelpButton };
        }
    }
}
