using System.Windows.Controls;

namespace WhiteBoard.View.Menu
{
    /// <summary>
    /// ShapeToolSubMenuPanel.xaml の相互作用ロジック
    /// </summary>
    internal partial class ShapeToolSubMenuPanel : UserControl
    {
        public ShapeToolSubMenuPanel()
        {
            InitializeComponent();
        }

        public MenuButtonBase[] GetMenuButtons()
        {
            return new MenuButtonBase[]
            {
                this.LineButton,
                this.RectangleButton,
                this.EllipseButton,
                this.TriangleButton,
                this.RightTriangleButton,
            };
        }
    }
}
