/*
 * Returns the panel's eight numbered pointer buttons followed by PointerNoneButton, in the same
 * order they are stacked in the markup, for callers that handle them as a group.
 */
using System.Windows.Controls;

namespace WhiteBoard.View.Menu
{
    /// <summary>
    /// PointerSubMenuPanel.xaml の相互作用ロジック
    /// </summary>
    partial class PointerSubMenuPanel : UserControl
    {
        public PointerSubMenuPanel()
        {
            InitializeComponent();
        }

        /// <summary>
        /// ボタンを取得します。
        /// </summary>
        public MenuButtonBase[] GetMenuButtons()
        {
            return new MenuButtonBase[]
            {
                Pointer0101Button, Pointer0102Button, Pointer0201Button, Pointer0202Button,
                Pointer0301Button, Pointer0302Button, Pointer0401Button, Pointer0402Button,
                PointerNoneButton
            };
        }
    }
}
