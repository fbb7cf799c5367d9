/*
 * Implements a thumbnail ListBox whose selected page view models can be dragged to a new position.
 * A left press inside a thumbnail arms a drag. Moving past the system drag distance collects the
 * selected view models, raises ItemDragStarting (which can cancel) and ItemDragStarted, shows a
 * drag adorner and runs DragDrop.DoDragDrop. While that call blocks, OnPreviewQueryContinueDrag
 * moves the adorner, auto-scrolls near the edges and redraws the drop bar, and OnPreviewDrop on
 * the control that receives the drop writes the insert index into the shared DataObject. After
 * DoDragDrop returns, the source reads that index back and raises ItemDragCompleted; the private
 * fields carry state between these handlers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

using WpfApplicationFramework.View;
using WpfApplicationFramework.View.Helper;
using WpfApplicationFramework.View.Utility;

using DragDrop = System.Windows.DragDrop;

namespace WhiteBoard.View
{
    internal class PageThumbnailListItemsControl : System.Windows.Controls.ListBox
    {
        /// <summary>
        /// Container type for every row; HitTest&lt;Item&gt; calls throughout the control search
        /// the visual tree for this type, so generated containers must be of it.
        /// </summary>
        public class Item : ListBoxItem
        {
            PageThumbnailListItemsControl _itemsCtrl;

            public Item(PageThumbnailListItemsControl itemsCtrl)
            {
                _itemsCtrl = itemsCtrl;
            }
        }

        /// <summary>
        /// Drags start only while this is true; the default is false, so a host must opt in.
        /// </summary>
        public static readonly DependencyProperty AllowDragProperty = DependencyProperty.Register(
            "AllowDrag", typeof(bool), typeof(PageThumbnailListItemsControl), new UIPropertyMetadata(false));

        public static readonly DependencyProperty AlwaysShowDragImageProperty = DependencyProperty.Register(
            "AlwaysShowDragImage", typeof(bool), typeof(PageThumbnailListItemsControl), new UIPropertyMetadata(true));

        /// <summary>
        /// Gates the drop position bar drawn during a drag over this control; default false.
        /// </summary>
        public static readonly DependencyProperty ShowDropPositionIndicatorProperty = DependencyProperty.Register(
            "ShowDropPositionIndicator", typeof(bool), typeof(PageThumbnailListItemsControl), new UIPropertyMetadata(false));

        /// <summary>
        /// Minimum number of milliseconds between two auto-scroll steps while dragging near an
        /// edge; default 200.
        /// </summary>
        public static readonly DependencyProperty DragScrollIntervalProperty = DependencyProperty.Register(
            "DragScrollInterval", typeof(int), typeof(PageThumbnailListItemsControl), new UIPropertyMetadata(200));

        /// <summary>
        /// The drag events use Direct routing, so handlers must be attached to this control itself;
        /// ancestors do not see them bubble.
        /// </summary>
        public static readonly RoutedEvent ItemDragStartingEvent = EventManager.RegisterRoutedEvent(
            "ItemDragStarting", RoutingStrategy.Direct, typeof(ItemDragStartingEventHandler), typeof(PageThumbnailListItemsControl));

        public static readonly RoutedEvent ItemDragStartedEvent = EventManager.RegisterRoutedEvent(
            "ItemDragStarted", RoutingStrategy.Direct, typeof(ItemDragStartedEventHandler), typeof(PageThumbnailListItemsControl));

        public static readonly RoutedEvent ItemDragCompletedEvent = EventManager.RegisterRoutedEvent(
            "ItemDragCompleted", RoutingStrategy.Direct, typeof(ItemDragCompletedEventHandler), typeof(PageThumbnailListItemsControl));

        /// <summary>
        /// Returns milliseconds since system start as Int32; the auto-scroll throttle subtracts two
        /// of these values, and unchecked int subtraction keeps the difference right across a
        /// wraparound as long as it is under about 24 days.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "GetTickCount")]
        private static extern Int32 GetTickCount();

        /// <summary>
        /// Press position that arms a drag; null means no drag is pending, and it is cleared on
        /// button release, drop, drag completion and CancelItemDrag2.
        /// </summary>
        private Nullable<System.Windows.Point> _dragStartPos;
        /// <summary>
        /// Non-null only while a drag started here is running; OnPreviewMouseMove checks it so a
        /// new drag cannot start inside the running one.
        /// </summary>
        private DragAdorner _dragAdorner;
        /// <summary>
        /// Drop position bar, created lazily by the UpdateDropAdorner helpers and removed on drop,
        /// drag leave or drag end.
        /// </summary>
        private DropBarAdorner _dropAdorner;
        /// <summary>
        /// Tick count of the last auto-scroll step; starts at 0, so the first edge scroll of a
        /// session fires at once.
        /// </summary>
        private int _dragScrollTime;
        /// <summary>
        /// Set by CancelItemDrag and read by OnPreviewQueryContinueDrag to abort the running drag;
        /// reset to false before each DoDragDrop.
        /// </summary>
        private bool _itemDragCancel;

        public PageThumbnailListItemsControl()
        {
        }

        /// <summary>
        /// Returning Item here makes every generated container an Item, which the hit-test helpers
        /// depend on.
        /// </summary>
        protected override DependencyObject GetContainerForItemOverride()
        {
            return new PageThumbnailListItemsControl.Item(this);
        }

        /// <summary>
        /// Items already of type Item are shown directly instead of being wrapped in another
        /// container.
        /// </summary>
        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is PageThumbnailListItemsControl.Item;
        }

        /// <summary>
        /// After a removal, pulls the horizontal scroll offset back so the last page of items stays
        /// filled and no blank space is left at the end.
        /// </summary>
        protected override void OnItemsChanged(System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChanged(e);

            if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Remove)
            {
                var itemsHostPanel = this.GetItemsHostPanel<PageThumbnailListItemsPanel>();
                var itemCount = itemsHostPanel.GetHorizontalItemCount();
                // The offset divided by the item width gives the index of the first visible
                // column, e.g. offset 700 with width 100 gives 7.
                var x = itemsHostPanel.HorizontalOffset / itemsHostPanel.GetItemSize().Width;
                // Example: 10 items, 4 visible, first visible 7; 7 + 4 >= 10, so itemCount becomes
                // 6 and the offset becomes 600, showing items 6 to 9. The Math.Max keeps the
                // offset at 0 when fewer items remain than fit in the view.
                if (x + itemCount >= itemsHostPanel.GetItemCount())
                {
                    itemCount = Math.Max(itemsHostPanel.GetItemCount() - itemCount, 0);
                    itemsHostPanel.SetHorizontalOffset(itemCount * itemsHostPanel.GetItemSize().Width);
                }
            }
        }

        /// <summary>
        /// Arms a drag only when the press lands inside a thumbnail's image bounds and outside its
        /// edit button, so a press on the button or on the padding around the image never starts a
        /// drag.
        /// </summary>
        protected override void OnPreviewMouseLeftButtonDown(System.Windows.Input.MouseButtonEventArgs e)
        {
            base.OnPreviewMouseLeftButtonDown(e);

            // Cleared on every press so a position from an earlier press never carries over.
            _dragStartPos = null;

            System.Windows.Point pos = e.GetPosition(this);

            var clickedListBoxItem = this.HitTest<Item>(pos);
            if (clickedListBoxItem != null)
            {
                var thumbItem = clickedListBoxItem.FindVisualChild<PageThumbnailItem>();
                if (thumbItem != null)
                {
                    var itemPos = e.GetPosition(thumbItem);

                    var thumbnailBounds = thumbItem.ThumbnailBounds;
                    if (thumbnailBounds.Contains(itemPos))
                    {
                        if (!thumbItem.EditButtonBounds.Contains(itemPos))
                        {
                            _dragStartPos = pos;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Turns an armed press into a drag once the pointer has moved far enough, then runs the
        /// whole drag synchronously and reports its result.
        /// </summary>
        protected override void OnPreviewMouseMove(System.Windows.Input.MouseEventArgs e)
        {
            base.OnPreviewMouseMove(e);

            // Releasing the button disarms the pending drag, so a later move with the button
            // pressed again needs a new press inside a thumbnail.
            if (e.LeftButton != MouseButtonState.Pressed)
            {
                _dragStartPos = null;
            }

            if (AllowDrag && _dragStartPos != null && _dragAdorner == null)
            {
                System.Windows.Point pos = e.GetPosition(this);

                // Either axis past the system minimum drag distance starts the drag; a move of a
                // few pixels stays a click.
                if (Math.Abs(pos.X - _dragStartPos.Value.X) > System.Windows.SystemParameters.MinimumHorizontalDragDistance ||
                    Math.Abs(pos.Y - _dragStartPos.Value.Y) > System.Windows.SystemParameters.MinimumVerticalDragDistance)
                {
                    // The drag carries every selected view model in ItemsSource order, not just
                    // the pressed one; items that are not PageThumbnailItemViewModel are ignored.
                    var dragItems = new DragItemCollection();

                    if (ItemsSource != null)
                    {
                        foreach (var item in ItemsSource)
                        {
                            var thumbnailItemVM = item as PageThumbnailItemViewModel;
                            if (thumbnailItemVM != null && thumbnailItemVM.IsSelected)
                            {
                                ((IList)dragItems).Add(item);
                            }
                        }
                    }

                    // With no selection nothing happens at all, not even ItemDragCompleted, and
                    // _dragStartPos stays armed.
                    if (dragItems.Count > 0)
                    {
                        DataObject data = null;

                        // A handler can set Cancel here; data then stays null and the code skips
                        // straight to ItemDragCompleted with index -1 and no items.
                        var startingEventArgs = new ItemDragStartingEventArgs(dragItems, ItemDragStartingEvent);
                        RaiseEvent(startingEventArgs);

                        if (!startingEventArgs.Cancel)
                        {
                            RaiseEvent(new ItemDragStartedEventArgs(dragItems, ItemDragStartedEvent));

                            DataTemplate dragTemplate;
                            Size dragImageSize;

                            // The drag image follows the screen orientation: 160 by 120 for a
                            // horizontal screen, 120 by 160 otherwise, with a matching template
                            // resource that must exist or FindResource throws.
                            if (ScreenOrientationExtensions.IsHorizontal(System.Windows.Forms.SystemInformation.ScreenOrientation))
                            {
                                dragTemplate = (DataTemplate)FindResource("DragItemTemplateH");
                                dragImageSize = new Size(160, 120);
                            }
                            else
                            {
                                dragTemplate = (DataTemplate)FindResource("DragItemTemplateV");
                                dragImageSize = new Size(120, 160);
                            }
                            _dragAdorner = new DragAdorner(this, dragItems, dragTemplate, dragImageSize, 0.8);
                            _dragAdorner.AddToLayer();

                            // The DataObject holds the items under the DragItemCollection type and
                            // this control under its own type, so a drop target can read both the
                            // payload and the source list.
                            data = new DataObject(typeof(DragItemCollection), dragItems);
                            data.SetData(typeof(PageThumbnailListItemsControl), this);

                            // Reset before the drag so a CancelItemDrag call from an earlier drag
                            // does not abort this one.
                            _itemDragCancel = false;

                            // DoDragDrop blocks until the drag ends; during it
                            // OnPreviewQueryContinueDrag runs repeatedly, and OnPreviewDrop may
                            // store the insert index into the same data object.
                            DragDrop.DoDragDrop(this, data, DragDropEffects.Copy);

                            // Adorners are removed here as well as in OnPreviewDrop because a drag
                            // cancelled or dropped elsewhere never reaches OnPreviewDrop.
                            if (_dragAdorner != null)
                            {
                                _dragAdorner.RemoveFromLayer();
                                _dragAdorner = null;
                            }

                            if (_dropAdorner != null)
                            {
                                _dropAdorner.RemoveFromLayer();
                                _dropAdorner = null;
                            }
                        }

                        // Drag completed

                        DragItemCollection completedDragItems = null;
                        // -1 is reported when the drag was cancelled or no
                        // PageThumbnailListItemsControl received the drop and stored an int index.
                        int newIndex = -1;

                        if (data != null)
                        {
                            completedDragItems = data.GetData(typeof(DragItemCollection)) as DragItemCollection;
                            if (data.GetDataPresent(typeof(int)))
                            {
                                newIndex = (int)data.GetData(typeof(int));
                            }
                        }

                        // Raised after every attempt that had a selection, including cancelled
                        // ones, so handlers must check for a null item collection and index -1.
                        RaiseEvent(new ItemDragCompletedEventArgs(newIndex, completedDragItems, ItemDragCompletedEvent));

                        _dragStartPos = null;
                    }
                }
            }
        }

        protected override void OnPreviewDragOver(System.Windows.DragEventArgs e)
        {
            base.OnPreviewDragOver(e);
        }

        /// <summary>
        /// Runs repeatedly on the drag source during DoDragDrop and drives the drag: it applies a
        /// requested cancel, moves the drag image, auto-scrolls and updates the drop bar.
        /// </summary>
        protected override void OnPreviewQueryContinueDrag(QueryContinueDragEventArgs e)
        {
            base.OnPreviewQueryContinueDrag(e);

            // Setting Cancel and Handled here makes DoDragDrop end with no drop, so CancelItemDrag
            // only has effect while a drag is running.
            if (_itemDragCancel)
            {
                e.Action = DragAction.Cancel;
                e.Handled = true;
                return;
            }

            // The cursor position is divided by the DPI scale before use; ActualWidth and the
            // scroll zone below are divided by the same scale, so the edge tests compare like
            // units.
            var mousePos = MouseCursorInfo.GetCurrentPosition(this);
            double dpiScaleX, dpiScaleY;
            DPIUtil.GetDPIScale(out dpiScaleX, out dpiScaleY);
            mousePos.X /= dpiScaleX;
            mousePos.Y /= dpiScaleY;

            if (_dragAdorner != null)
            {
                _dragAdorner.Position = mousePos;
            }

            // スライドショー表示のドラッグ範囲を制限 //

            var listPanel = this.FindVisualAncestor<PageThumbnailListPanel>();
            // When the cursor is outside the body of the enclosing PageThumbnailListPanel, the
            // method returns after moving the drag image, so auto-scroll and the drop bar pause
            // until the cursor comes back.
            if (listPanel != null)
            {
                var descendantBounds = listPanel.Body.GetDescendantBounds();
                var pos = this.TranslatePoint(mousePos, listPanel.Body);
                if (!descendantBounds.Contains(pos))
                {
                    return;
                }
            }

            // サムネイルリストの自動スクロール処理 //

            var ctrlHost = this.GetItemsHostPanel() as IScrollInfo;
            if (ctrlHost != null)
            {
                // Scroll zone is 40 units at each edge, scaled by DPI; e.g. at scale 1.25 it is
                // 32.
                double scrollArea = 40.0 / dpiScaleX;
                int nowTime = GetTickCount();

                if (mousePos.X <= scrollArea)
                {
                    // Throttle example: interval 200 and last scroll at tick 1000; a call at 1150
                    // does nothing, one at 1201 scrolls one line and records 1201.
                    if (nowTime - _dragScrollTime > DragScrollInterval)
                    {
                        ctrlHost.LineLeft();
                        _dragScrollTime = nowTime;
                    }
                }
                else
                if (mousePos.X >= this.ActualWidth / dpiScaleX - scrollArea)
                {
                    if (nowTime - _dragScrollTime > DragScrollInterval)
                    {
                        ctrlHost.LineRight();
                        _dragScrollTime = nowTime;
                    }
                }
            }

            // The drop bar appears only when the control accepts drops and the indicator property
            // is on.
            if (AllowDrop && ShowDropPositionIndicator)
            {
                UpdateDropAdorner();
            }
        }

        /// <summary>
        /// Removes the drop bar only when the cursor is within the control's horizontal extent but
        /// above or below it; leaving through the left or right side keeps the bar.
        /// </summary>
        protected override void OnPreviewDragLeave(System.Windows.DragEventArgs e)
        {
            if (_dropAdorner != null)
            {
                var point = MouseCursorInfo.GetCurrentPosition(this);
                var rect = this.GetDescendantBounds();
                if (rect.Left <= point.X && point.X <= rect.Right)
                {
                    if (!(rect.Top <= point.Y && point.Y <= rect.Bottom))
                    {
                        _dropAdorner.RemoveFromLayer();
                        _dropAdorner = null;
                    }
                }
            }
        }

        /// <summary>
        /// Runs on the control that receives the drop: clears both adorners and disarms the press,
        /// then records where the items should go.
        /// </summary>
        protected override void OnPreviewDrop(System.Windows.DragEventArgs e)
        {
            base.OnPreviewDrop(e);

            if (_dragAdorner != null)
            {
                _dragAdorner.RemoveFromLayer();
                _dragAdorner = null;
            }

            if (_dropAdorner != null)
            {
                _dropAdorner.RemoveFromLayer();
                _dropAdorner = null;
            }

            _dragStartPos = null;

            var point = MouseCursorInfo.GetCurrentPosition(this);
            var newIndex = GetInsertIndex(point);

            // Storing the index under typeof(int) is how the result reaches the drag source, which
            // reads it back from the same DataObject after DoDragDrop returns.
            e.Data.SetData(typeof(int), newIndex);
        }

        public bool AllowDrag
        {
            get { return (bool)GetValue(AllowDragProperty); }
            set { SetValue(AllowDragProperty, value); }
        }

        public bool AlwaysShowDragImage
        {
            get { return (bool)GetValue(AlwaysShowDragImageProperty); }
            set { SetValue(AlwaysShowDragImageProperty, value); }
        }

        public bool ShowDropPositionIndicator
        {
            get { return (bool)GetValue(ShowDropPositionIndicatorProperty); }
            set { SetValue(ShowDropPositionIndicatorProperty, value); }
        }

        public int DragScrollInterval
        {
            get { return (int)GetValue(DragScrollIntervalProperty); }
            set { SetValue(DragScrollIntervalProperty, value); }
        }

        public event ItemDragStartingEventHandler ItemDragStarting
        {
            add { AddHandler(ItemDragStartingEvent, value); }
            remove { RemoveHandler(ItemDragStartingEvent, value); }
        }

        public event ItemDragStartedEventHandler ItemDragStarted
        {
            add { AddHandler(ItemDragStartedEvent, value); }
            remove { RemoveHandler(ItemDragStartedEvent, value); }
        }

        public event ItemDragCompletedEventHandler ItemDragCompleted
        {
            add { AddHandler(ItemDragCompletedEvent, value); }
            remove { RemoveHandler(ItemDragCompletedEvent, value); }
        }

        /// <summary>
        /// Only sets a flag; the drag ends on the next OnPreviewQueryContinueDrag call, and the
        /// flag is cleared at the start of the next drag.
        /// </summary>
        public  void CancelItemDrag()
        {
            _itemDragCancel = true;
        }

        /// <summary>
        /// Disarms a pending press so the next mouse move does not start a drag; a drag already
        /// running is not affected.
        /// </summary>
        public void CancelItemDrag2()
        {
            _dragStartPos = null;
        }

        /// <summary>
        /// Picks the bar direction from how many item lines fit. Example: in a vertical panel with
        /// item height 120 and margins 5 and 5, a height of at least 260 fits two rows, so a
        /// horizontal bar between rows is drawn; a lower height falls back to a vertical bar
        /// between columns. The horizontal panel case mirrors this on width.
        /// </summary>
        private void UpdateDropAdorner()
        {
            var itemPanel = this.GetItemsHostPanel() as PageThumbnailListItemsPanel;
            if (itemPanel == null)
            {
                return;
            }

            var itemSize = itemPanel.ItemSize;
            var itemMargin = itemPanel.ItemMargin;

            if (itemPanel.Orientation == Orientation.Vertical)
            {
                if (this.ActualHeight >= (itemSize.Height + itemMargin.Top + itemMargin.Bottom) * 2)
                {
                    UpdateDropAdornerVertical();
                }
                else
                {
                    UpdateDropAdornerHorizontal();
                }
            }
            else
            {
                if (this.ActualWidth >= (itemSize.Width + itemMargin.Left + itemMargin.Right) * 2)
                {
                    UpdateDropAdornerHorizontal();
                }
                else
                {
                    UpdateDropAdornerVertical();
                }
            }
        }

        /// <summary>
        /// Places a vertical bar, 3 wide and one item tall, to the left or right of the item under
        /// the cursor, marking a gap between columns.
        /// </summary>
        private void UpdateDropAdornerHorizontal()
        {
            var itemPanel = this.GetItemsHostPanel() as PageThumbnailListItemsPanel;
            if (itemPanel == null)
            {
                return;
            }

            bool isNewAdorner = false;      // 新規アドーナーのフラグ
            bool isLimit = false;           // ホスト領域による座標制限フラグ

            var itemSize = itemPanel.ItemSize;
            var itemMargin = itemPanel.ItemMargin;

            // The bar is created once per drag session and reused; only a new bar is added to the
            // adorner layer at the end.
            if (_dropAdorner == null)
            {
                _dropAdorner = new DropBarAdorner(this, new Size(3, itemSize.Height), 1,
                    System.Windows.Media.Colors.Black, System.Windows.Media.Colors.Red);
                isNewAdorner = true;
            }

            // With no items, or with the cursor left of the control, the bar sits at the left edge
            // at the top margin.
            if (Items.Count == 0)
            {
                _dropAdorner.Position = new Point(0, itemMargin.Top);
            }
            else
            {
                var point = MouseCursorInfo.GetCurrentPosition(this);
                if (point.X < 0)
                {
                    _dropAdorner.Position = new Point(0, itemMargin.Top);
                }
                else
                {
                    var pos = point;

                    // The vertical margins are zeroed for the rest of this method, so the
                    // single-row test uses the bare item height and the bar's y is the item's own
                    // top.
                    itemMargin.Top = itemMargin.Bottom = 0;
                    // In a single row the cursor's Y is replaced by the control's middle, so
                    // hovering above or below the row still finds an item.
                    if (this.ActualHeight < (itemSize.Height + itemMargin.Top + itemMargin.Bottom) * 2)
                    {
                        pos.Y = this.ActualHeight / 2;
                    }

                    var item = HitTestItem(pos);
                    if (item == null)
                    {
                        // On a miss, scans right to left in steps of half an item plus margin,
                        // then moves up a half row, until some item is hit; the found item is
                        // treated as the last one and the bar goes after it. If the scan starts at
                        // Y 0 or below, nothing is found and the bar keeps its previous position.
                        var tmpPos = pos;
                        while (tmpPos.Y > 0 && item == null)
                        {
                            tmpPos.X = this.ActualWidth;
                            while (tmpPos.X > 0 && item == null)
                            {
                                tmpPos.X -= (itemSize.Width / 2 + itemMargin.Right);
                                item = this.HitTest<PageThumbnailListItemsControl.Item>(tmpPos);
                            }
                            tmpPos.Y -= (itemSize.Height / 2 + itemMargin.Bottom);
                        }
                        isLimit = true;
                    }
                    if (item != null)
                    {
                        var element = (FrameworkElement)item;
                        var itemPoint = MouseCursorInfo.GetCurrentPosition(element);
                        // Cursor minus its offset inside the item gives the item's origin; the
                        // left half puts the bar before the item, less the left margin, and the
                        // right half or a scanned item puts it after the item's right edge plus
                        // the right margin.
                        if (itemPoint.X <= element.ActualWidth / 2 && !isLimit)
                        {
                            var x = point.X - itemPoint.X - itemMargin.Left;
                            var y = point.Y - itemPoint.Y - itemMargin.Top;

                            _dropAdorner.Position = new Point(x, y);
                        }
                        else
                        {
                            var x = point.X + (element.ActualWidth - itemPoint.X) + itemMargin.Right;
                            var y = point.Y - itemPoint.Y - itemMargin.Top;

                            _dropAdorner.Position = new Point(x, y);
                        }
                    }
                }
            }

            // The computed position is divided by the DPI scale before it is applied.
            double dpiScaleX, dpiScaleY;
            DPIUtil.GetDPIScale(out dpiScaleX, out dpiScaleY);
            _dropAdorner.Position = new Point(
                _dropAdorner.Position.X / dpiScaleX, _dropAdorner.Position.Y / dpiScaleY);

            if (isNewAdorner)
            {
                _dropAdorner.AddToLayer();
            }
        }

        /// <summary>
        /// Places a horizontal bar, one item wide and 3 tall, above or below the item under the
        /// cursor, marking a gap between rows.
        /// </summary>
        private void UpdateDropAdornerVertical()
        {
            var itemPanel = this.GetItemsHostPanel() as PageThumbnailListItemsPanel;
            if (itemPanel == null)
            {
                return;
            }

            bool isNewAdorner = false;      // 新規アドーナーのフラグ
            bool isLimit = false;           // ホスト領域による座標制限フラグ

            var itemSize = itemPanel.ItemSize;
            var itemMargin = itemPanel.ItemMargin;

            // As in the horizontal case, the bar is created once per session and added to the
            // layer only when new.
            if (_dropAdorner == null)
            {
                _dropAdorner = new DropBarAdorner(this, new Size(itemSize.Width, 3), 1,
                    System.Windows.Media.Colors.Black, System.Windows.Media.Colors.Red);
                isNewAdorner = true;
            }

            if (Items.Count == 0)
            {
                _dropAdorner.Position = new Point(itemMargin.Left, itemMargin.Top);
            }
            else
            {
                var point = MouseCursorInfo.GetCurrentPosition(this);

                var pos = point;
                // In a single column the cursor's X is replaced by the control's middle so a point
                // beside the column still hits an item.
                if (this.ActualWidth < (itemSize.Width + itemMargin.Left + itemMargin.Right) * 2)
                {
                    pos.X = this.ActualWidth / 2;
                }

                var item = HitTestItem(pos);
                if (item == null)
                {
                    // On a miss, scans bottom to top in half-item steps, then moves left a half
                    // column, to find the last visible item; the bar is then placed below it.
                    var tmpPos = pos;
                    while (tmpPos.X > 0 && item == null)
                    {
                        tmpPos.Y = this.ActualHeight;
                        while (tmpPos.Y > 0 && item == null)
                        {
                            tmpPos.Y -= (itemSize.Height / 2 + itemMargin.Bottom);
                            item = this.HitTest<PageThumbnailListItemsControl.Item>(tmpPos);
                        }
                        tmpPos.X -= (itemSize.Width / 2 + itemMargin.Right);
                    }
                    isLimit = true;
                }

                if (item != null)
                {
                    var element = (FrameworkElement)item;
                    var itemPoint = MouseCursorInfo.GetCurrentPosition(element);
                    // Top half of the item puts the bar at its top less the top margin; the bottom
                    // half or a scanned item puts it below its bottom edge plus the bottom margin.
                    if (itemPoint.Y <= element.ActualHeight / 2 && !isLimit)
                    {
                        var x = point.X - itemPoint.X - itemMargin.Left;
                        var y = point.Y - itemPoint.Y - itemMargin.Top;

                        _dropAdorner.Position = new Point(x, y);
                    }
                    else
                    {
                        var x = point.X - itemPoint.X - itemMargin.Left;
                        var y = point.Y + (element.ActualHeight - itemPoint.Y) + itemMargin.Bottom;

                        _dropAdorner.Position = new Point(x, y);
                    }
                }
            }

            if (isNewAdorner)
            {
                _dropAdorner.AddToLayer();
            }
        }

        /// <summary>
        /// Maps a cursor point to the index the dropped items should take. Example: 5 items in a
        /// multi-column horizontal panel; a cursor over the right half of the item at index 2
        /// returns 3, over its left half 2, and over no item 5.
        /// </summary>
        private int GetInsertIndex(System.Windows.Point point)
        {
            // With no Items collection the index is 0.
            if (Items == null)
            {
                return 0;
            }

            // Default is the end of the list, used when no panel is found or no item is hit.
            int newIndex = Items.Count;

            var itemPanel = this.GetItemsHostPanel() as PageThumbnailListItemsPanel;
            if (itemPanel != null)
            {
                var itemSize = itemPanel.ItemSize;
                // Margins here are all zero, so the single-line tests below compare against twice
                // the bare item size, e.g. item height 120 needs ActualHeight 240.
                var itemMargin = new Thickness();
                var pos = point;

                // In a single line the cross-axis coordinate is moved to the middle, as in the
                // drop bar methods, so the same item is found.
                if (itemPanel.Orientation == Orientation.Vertical)
                {
                    if (this.ActualHeight < (itemSize.Height + itemMargin.Top + itemMargin.Bottom) * 2)
                    {
                        pos.Y = this.ActualHeight / 2;
                    }
                }
                else
                {
                    if (this.ActualWidth < (itemSize.Width + itemMargin.Left + itemMargin.Right) * 2)
                    {
                        pos.X = this.ActualWidth / 2;
                    }
                }

                var item = HitTestItem(pos);
                if (item != null)
                {
                    // The index is taken from the item's Content in Items, so it refers to the
                    // data position rather than the visual container.
                    newIndex = Items.IndexOf(((Item)item).Content);

                    var element = (FrameworkElement)item;
                    var itemPoint = MouseCursorInfo.GetCurrentPosition(element);

                    if (itemPanel.Orientation == Orientation.Vertical)
                    {
                        // The half of the item that counts follows the flow: vertical halves for
                        // stacked rows, horizontal halves for columns, and the reverse when only
                        // one line fits.
                        if (this.ActualHeight >= (itemSize.Height + itemMargin.Top + itemMargin.Bottom) * 2)
                        {
                            if (itemPoint.Y > element.ActualHeight / 2)
                            {
                                newIndex++;
                            }
                        }
                        else
                        {
                            if (itemPoint.X > element.ActualWidth / 2)
                            {
                                newIndex++;
                            }
                        }
                    }
                    else
                    {
                        if (this.ActualWidth >= (itemSize.Width + itemMargin.Left + itemMargin.Right) * 2)
                        {
                            if (itemPoint.X > element.ActualWidth / 2)
                            {
                                newIndex++;
                            }
                        }
                        else
                        {
                            if (itemPoint.Y > element.ActualHeight / 2)
                            {
                                newIndex++;
                            }
                        }
                    }
                }
            }

            return newIndex;
        }

        /// <summary>
        /// Finds the Item at a point, trying nearby points when it falls in a margin gap. Up to
        /// seven probes: the point, then down by the vertical margin sum, down-right, down-left,
        /// then up, up-right and up-left by the margin sums; e.g. with 5-unit margins each offset
        /// is 10. Returns null when every probe misses or no PageThumbnailListItemsPanel hosts the
        /// items.
        /// </summary>
        private Item HitTestItem(Point point)
        {
            var itemPanel = this.GetItemsHostPanel() as PageThumbnailListItemsPanel;
            if (itemPanel == null)
            {
                return null;
            }

            var itemSize = itemPanel.ItemSize;
            var itemMargin = itemPanel.ItemMargin;
            var pos = point;

            var hobj = this.HitTest<PageThumbnailListItemsControl.Item>(pos);
            if (hobj == null)
            {
                var tmpPos = pos;
                tmpPos.Y += itemMargin.Bottom + itemMargin.Top;
                hobj = this.HitTest<PageThumbnailListItemsControl.Item>(tmpPos);
                if (hobj == null)
                {
                    tmpPos.X += itemMargin.Right + itemMargin.Left;
                    hobj = this.HitTest<PageThumbnailListItemsControl.Item>(tmpPos);
                    if (hobj == null)
                    {
                        tmpPos.X = pos.X;
                        tmpPos.X -= itemMargin.Right + itemMargin.Left;
                        hobj = this.HitTest<PageThumbnailListItemsControl.Item>(tmpPos);
                    }
                }
            }

            // The upward probes start again from the original point, not from the last downward
            // probe.
            if (hobj == null)
            {
                var tmpPos = pos;
                tmpPos.Y -= itemMargin.Bottom + itemMargin.Top;
                hobj = this.HitTest<PageThumbnailListItemsControl.Item>(tmpPos);
                if (hobj == null)
                {
                    tmpPos.X += itemMargin.Right + itemMargin.Left;
                    hobj = this.HitTest<PageThumbnailListItemsControl.Item>(tmpPos);
                    if (hobj == null)
                    {
                        tmpPos.X = pos.X;
                        tmpPos.X -= itemMargin.Right + itemMargin.Left;
                        hobj = this.HitTest<PageThumbnailListItemsControl.Item>(tmpPos);
                    }
                }
            }

            return hobj;
        }
    }

    /// <summary>
    /// Typed list of the dragged view models; it is the payload stored in the DataObject and passed
    /// to the drag events.
    /// </summary>
    internal class DragItemCollection : System.Collections.ObjectModel.Collection<PageThumbnailItemViewModel>
    {
        public DragItemCollection()
        {
        }

        public DragItemCollection(IList<PageThumbnailItemViewModel> list) : base(list)
        {
        }

        /// <summary>
        /// Adds only the elements that are PageThumbnailItemViewModel and silently skips others and
        /// nulls; a null collection is ignored.
        /// </summary>
        public void AddRange(IEnumerable collection)
        {
            if (collection == null || Items == null)
            {
                return;
            }

            foreach (var obj in collection)
            {
                var vm = obj as PageThumbnailItemViewModel;
                if (vm != null)
                {
                    Add(vm);
                }
            }
        }

        public void RemoveRange(IEnumerable collection)
        {
            if (collection == null || Items == null)
            {
                return;
            }

            // The foreach casts each element to PageThumbnailItemViewModel, so an element of
            // another type throws InvalidCastException, unlike AddRange; null elements are
            // skipped.
            foreach (PageThumbnailItemViewModel vm in collection)
            {
                if (vm != null)
                {
                    Remove(vm);
                }
            }
        }
    }
}
