/*
 * Code-behind for a submenu panel that hands its single help button to callers as a one-element
 * array.
 */
namespace WhiteBoard.View.Menu
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaktionslogik für GestureHelpSubMenuPanel.xaml
    /// </summary>
    internal partial class GestureHelpSubMenuPanel : UserControl
    {        
        public GestureHelpSubMenuPanel()
        {
            // Must run before GetMenuButtons, since it assigns GestureHelpButton from the XAML.
            InitializeComponent();
        }

        public MenuButtonBase[] GetMenuButtons()
        {
            return new MenuButtonBase[] { this.GestureHelpButton };
        }
    }
}
