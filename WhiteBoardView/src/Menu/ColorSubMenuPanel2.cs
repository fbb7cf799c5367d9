/*
 * WPF panel that hands its fifteen color buttons to callers as one array, so they can be handled
 * together rather than one by one.
 */
namespace WhiteBoard.View.Menu
{
    using System.Windows;
    using System.Windows.Controls;

    internal partial class ColorSubMenuPanel2 : UserControl
    {
        public ColorSubMenuPanel2()
        {
            // Loads the XAML that creates the named buttons, so GetMenuButtons would return nulls
            // if this call were skipped.
            this.InitializeComponent();
        }

        public MenuButtonBase[] GetMenuButtons()
        {
            // Builds a new array on each call, in a fixed order: ColorButton1 to ColorButton12,
            // then ColorButtonCud1 to ColorButtonCud3.
            return new MenuButtonBase[] { this.ColorButton1, this.ColorButton2, this.ColorButton3, this.ColorButton4, this.ColorButton5, this.ColorButton6, this.ColorButton7, this.ColorButton8, this.ColorButton9, this.ColorButton10, this.ColorButton11, this.ColorButton12, this.ColorButtonCud1, this.ColorButtonCud2, this.ColorButtonCud3 };
        }
    }
}
