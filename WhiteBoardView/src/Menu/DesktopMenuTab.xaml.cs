/*
 * Code-behind for the desktop menu tab: registers its single button with the tab base class,
 * reports its size and records dragged positions on the current board.
 */
using System.Windows;
using System.Windows.Controls;
using WhiteBoard.Model.DrawingObject;

namespace WhiteBoard.View.Menu
{
    /// <summary>
    ///     DesktopMenuTab.xaml の相互作用ロジック
    /// </summary>
    internal partial class DesktopMenuTab : MenuTabBase
    {
        public DesktopMenuTab()
        {
            InitializeComponent();

            _tabButton = MenuTabButton;
            _buttons.Add(MenuTabButton);
        }

        public override double GetTabHeight(DrawingBoardType type)
        {
            return MenuTabButton.MenuButtonWidth;
        }

        public override double GetTabWidth(DrawingBoardType type)
        {
            return MenuTabButton.MenuButtonHeight;
        }

        protected override void OnDragging(PenInfo penInfo, double top)
        {
            base.OnDragging(penInfo, top);
            var data = DataContext as MainWindowViewModel;
            if (data != null)
            {
                // The drag offset is truncated to int and stored per board; nothing is saved when
                // DataContext is not a MainWindowViewModel.
                data.CurrentBoard.DesktopMenuTabPosition = (int)top;
            }
        }
    }
}
