/*
 * Code-behind for a submenu panel that hands its three thickness buttons to callers as one array.
 */
namespace WhiteBoard.View.Menu
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaktionslogik für ThicknessSubMenuPanel.xaml
    /// </summary>
    internal partial class ThicknessSubMenuPanel : UserControl
    {        
        public ThicknessSubMenuPanel()
        {
            // Assigns the three buttons from the XAML, so it must run before GetMenuButtons.
            InitializeComponent();
        }

        public MenuButtonBase[] GetMenuButtons()
        {
            // Order is fixed as 1, 2, 3, and each call builds a new array.
            return new MenuButtonBase[] { this.ThicknessButton1, this.ThicknessButton2, this.ThicknessButton3 };
        }
    }
}
