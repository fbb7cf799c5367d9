/*
 * Groups the background submenu's eight buttons so callers can fetch them all at once as a single
 * array.
 */
namespace WhiteBoard.View.Menu
{
    using System.Windows;
    using System.Windows.Controls;

    internal partial class BackgroundSubMenuPanel : UserControl
    {
        public BackgroundSubMenuPanel()
        {
            this.InitializeComponent();
        }

        public MenuButtonBase[] GetMenuButtons()
        {
            // Builds a new array on each call, in a fixed order: white, black, transparent, three
            // templates, picture, then color palette.
            return new MenuButtonBase[] { this.BgdWhiteButton, this.BgdBlackButton, this.BgdTransparentButton, this.BgdTemplate1Button, this.BgdTemplate2Button, this.BgdTemplate3Button, this.BgdPictureButton, this.BgdColorPaletteButton };
        }
    }
}
