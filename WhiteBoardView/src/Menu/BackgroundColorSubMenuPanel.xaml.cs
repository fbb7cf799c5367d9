/*
 * Code-behind for the background colour sub-menu, exposing its twelve colour buttons so callers
 * can handle them as a group.
 */
using System.Windows.Controls;
using WhiteBoard.Model.Utility;

namespace WhiteBoard.View.Menu
{
    /// <summary>
    /// BackgroundColorSubMenuPanel.xaml の相互作用ロジック
    /// </summary>
    internal partial class BackgroundColorSubMenuPanel : UserControl
    {
        public BackgroundColorSubMenuPanel()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Builds a new array on each call, ordered from BgdColorButton1 to BgdColorButton12.
        /// </summary>
        public MenuButtonBase[] GetMenuButtons()
        {
            return new MenuButtonBase[] 
            { 
                this.BgdColorButton1,
                this.BgdColorButton2,
                this.BgdColorButton3,
                this.BgdColorButton4,
                this.BgdColorButton5,
                this.BgdColorButton6,
                this.BgdColorButton7,
                this.BgdColorButton8,
                this.BgdColorButton9,
                this.BgdColorButton10,
                this.BgdColorButton11,
                this.BgdColorButton12,
            };
        }
    }
}
