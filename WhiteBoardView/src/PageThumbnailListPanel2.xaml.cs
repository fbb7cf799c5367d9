/*
 * Code-behind for the page thumbnail panel. It closes the panel through the view model, scrolls
 * the list one line per button press, and scrolls a newly selected thumbnail into view. A left
 * press on an empty part of the list starts a drag state that captures the mouse. While that state
 * is active, the buttons and selection handler do nothing until the button is released. Item
 * reordering is blocked when there are fewer than two pages. InRange tests a point against this
 * panel's bounds placed at its Canvas position.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using WhiteBoard.Model.Settings;
using WhiteBoard.Model.Utility;
using WpfApplicationFramework.View;

namespace WhiteBoard.View
{
    internal partial class PageThumbnailListPanel2 : UserControl
    {
        public PageThumbnailListPanel2()
        {
            InitializeComponent();
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            // Ignored during an empty-area drag, so releasing over the close button does not close
            // the panel.
            if (_dragStartPos != null)
            {
                return;
            }
            // Assumes the DataContext is a PageThumbnailListViewModel; any other type makes this
            // cast throw.
            var vm = (PageThumbnailListViewModel)DataContext;
            vm.HideThumbnailView(SettingModel.UserProperties.General.IsUIAnimationEnabled);
        }

        private void ThumbListUpScrollButton_Click(object sender, RoutedEventArgs e)
        {
            if (_dragStartPos != null)
            {
                return;
            }
            // Scrolling needs the items host panel to implement IScrollInfo; when it does not, the
            // click does nothing.
            var panel = ThumbnailListView.GetItemsHostPanel() as System.Windows.Controls.Primitives.IScrollInfo;
            if (panel != null)
            {
                panel.LineUp();
            }
        }

        private void ThumbListDownScrollButton_Click(object sender, RoutedEventArgs e)
        {
            if (_dragStartPos != null)
            {
                return;
            }
            var panel = ThumbnailListView.GetItemsHostPanel() as System.Windows.Controls.Primitives.IScrollInfo;
            if (panel != null)
            {
                panel.LineDown();
            }
        }

        private void ThumbnailListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_dragStartPos != null)
            {
                return;
            }
            // Only the first added item is scrolled to when several are selected at once.
            if (e.AddedItems.Count > 0)
            {
                ThumbnailListView.ScrollIntoView(e.AddedItems[0]);
            }
        }

        /// <summary>
        /// Non-null only between a left press on empty list space and its release, and it serves as
        /// the drag-active flag checked by the other handlers.
        /// </summary>
        private System.Windows.Point? _dragStartPos;
        private double _dragStartScrollOffset;

        private void ThumbnailListView_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (_dragStartPos != null)
            {
                return;
            }
            var pos = e.GetPosition(ThumbnailListView);
            // A press that lands on a ListBoxItem is left to the list, so item selection and item
            // dragging work as usual.
            var ct = this.HitTest<System.Windows.Controls.ListBoxItem>(pos);
            if (ct != null)
            {
                // ドラッグ処理には入らない
                return;
            }
            _dragStartPos = pos;
            {
                var panel = ThumbnailListView.GetItemsHostPanel() as System.Windows.Controls.Primitives.IScrollInfo;
                if (panel != null)
                {
                    // Stays at its previous value if the host panel has no IScrollInfo.
                    _dragStartScrollOffset = panel.HorizontalOffset;
                }
            }
            // Capturing the mouse makes the matching button-up reach this list even if the pointer
            // leaves it, so the drag state is always cleared.
            ThumbnailListView.CaptureMouse();
        }

        private void ThumbnailListView_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (_dragStartPos == null)
            {
                return;
            }
            // Resets both drag fields and releases the capture, so the buttons and selection
            // handling work again.
            _dragStartPos = null;
            _dragStartScrollOffset = 0;
            ThumbnailListView.ReleaseMouseCapture();
        }

        private void ThumbnailListView_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (_dragStartPos != null)
            {
                var pos = e.GetPosition(ThumbnailListView);
                var y = pos.Y;
                var ty = _dragStartPos.Value.Y;
                var panel = ThumbnailListView.GetItemsHostPanel() as System.Windows.Controls.Primitives.IScrollInfo;
            }
        }

        private void ThumbnailListView_ItemDragStarting(object sender, ItemDragStartingEventArgs e)
        {
            var vm = (PageThumbnailListViewModel)DataContext;
            // Reordering needs at least two thumbnails, so a drag with zero or one page is
            // cancelled.
            if (vm.PageThumbnails.Count < 2)
            {
                e.Cancel = true;
            }
        }

        private void ThumbnailListView_ItemDragCompleted(object sender, ItemDragCompletedEventArgs e)
        {
            var vm = (PageThumbnailListViewModel)DataContext;
        }

        /// <summary>
        /// The point must be in the parent Canvas's coordinates. The panel's own descendant bounds
        /// are moved by its Canvas.Left and Canvas.Top. If either is unset it is NaN, and the
        /// result is false.
        /// </summary>
        public bool InRange(System.Windows.Point pos)
        {
            System.Windows.Rect external = VisualTreeHelper.GetDescendantBounds(this);
            var positionOfElement = new System.Windows.Vector(System.Windows.Controls.Canvas.GetLeft(this), System.Windows.Controls.Canvas.GetTop(this));
            external.Offset(positionOfElement);
            return external.Contains(pos);
        }
    }
}
