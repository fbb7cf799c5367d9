/*
 * Hands out the panel's background buttons as one array for callers that handle them as a group.
 */
using System.Windows.Controls;

namespace WhiteBoard.View.Menu
{
    /// <summary>
    /// BackgroundColorSubMenuPanel2 の分離コード:
    /// </summary>
    partial class BackgroundColorSubMenuPanel2 : UserControl
    {
        public BackgroundColorSubMenuPanel2()
        {
            InitializeComponent();
        }

        /// <summary>
        /// ボタンを取得します。
        /// </summary>
        public MenuButtonBase[] GetMenuButtons()
        {
            // The array order differs from the stacked order in the markup: the transparent button
            // is sixth here but third on screen, so callers must not assume an array index matches
            // the visual position.
            return new MenuButtonBase[]
            {
                BgdWhiteButton, BgdBlackButton, BgdTemplate1Button, BgdTemplate2Button, BgdTemplate3Button, BgdTransparentButton, BgdPictureButton,
                BgdColorButtonCud1, BgdColorButton1, BgdColorButton2, BgdColorButton3, BgdColorButton4, BgdColorButton5, BgdColorButton6,
                BgdColorButton7, BgdColorButton8, BgdColorButton9, BgdColorButton10, BgdColorButton11, BgdColorButton12
            };
        }
    }
}
