/*
 * Implements the page thumbnail strip docked at the bottom of the drawing canvas. It has a header
 * with open, close, recorder and scroll buttons, and a body whose items can be scrolled by
 * dragging empty space or reordered by dragging an item. Button clicks are ignored while a body
 * drag is in progress or while AnimateCompleteEvent is unsignaled. PageThumbnailViewChangeAction
 * resets that event during its show/hide slide and sets it again when the slide finishes. Pen and
 * touch input arrives through IPenTouchEventListener and drives the hover and pressed states of
 * the header buttons by screen hit testing, suppressed where a MainWindow side menu lies above the
 * panel. PageThumbnailViewArrangeAction re-docks the panel to the canvas bottom when triggered.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Threading;
using WpfApplicationFramework.View;
using WpfApplicationFramework.Messaging;
using WpfApplicationFramework.Helper;
using WhiteBoard.Model.Service.Input;
using WhiteBoard.Model.Settings;
using WhiteBoard.View.Dialog;
using WhiteBoard.View.Utility;
using IScrollInfo = System.Windows.Controls.Primitives.IScrollInfo;

namespace WhiteBoard.View
{
    internal partial class PageThumbnailListPanel : UserControl, IPenTouchEventListener
    {
        #region 破棄していいメンバ

        /// <summary>
        /// Non-null only between a left press on empty body space and its release. Every click
        /// handler checks it and returns early, so releasing a drag-scroll over a button does not
        /// also fire that button.
        /// </summary>
        private Point? _dragStartPos;
        /// <summary>
        /// Horizontal scroll offset of the items host panel captured at drag start. Each mouse move
        /// computes the new offset from this fixed base, so errors do not accumulate between moves.
        /// </summary>
        private double _dragStartScrollOffset;
        #endregion

        /// <summary>
        /// Multiplier applied to the horizontal mouse travel during drag-scroll. The constructor
        /// replaces the default of 1 with the application setting.
        /// </summary>
        private readonly double _dragScrollOffsetFactor = 1d;

        public PageThumbnailListPanel()
        {
            InitializeComponent();

            // Created signaled, meaning no show/hide animation is running, so the click handlers
            // work from the start.
            AnimateCompleteEvent = new ManualResetEvent(true);

            _dragScrollOffsetFactor = Properties.Settings.Default.PageThumbnailDragScrollOffsetFactor;

            // Clamps the setting to at least 1 before scaling by 50, so a setting of 0 or below
            // still gives 50. For example, a setting of 4 gives 200, and both scroll buttons
            // repeat at that interval.
            var interval = Math.Max(Properties.Settings.Default.PageThumbnailScrollRepeatInterval, 1) * 50;
            ThumbListLeftScrollButton.Interval = interval;
            ThumbListRightScrollButton.Interval = interval;
            ThumbnailListView.DragScrollInterval = Properties.Settings.Default.PageThumbnailDragScrollInterval;

            CursorUtil.SetDummyCursor(Header);   // ボタン部分だけ、仮想カーソルを表示
        }


        #region [Event] OnPreviewMouseRightButtonDown
        protected override void OnPreviewMouseRightButtonDown(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseRightButtonDown(e);

            // Marking the preview event handled keeps right-button presses from reaching the
            // thumbnails and buttons inside the panel.
            e.Handled = true;
        }
        #endregion

        #region [Event] CloseButton_Click
        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            // The same two guards open each header click handler: ignore the click during a body
            // drag-scroll, and ignore it while a show/hide animation has the event reset.
            // WaitOne(0) only tests the state and never blocks.
            if (_dragStartPos != null)
            {
                return;
            }
            if (!this.AnimateCompleteEvent.WaitOne(0))
            {
                return;
            }
            var viewmodel = (PageThumbnailListViewModel)DataContext;
            // The hard cast assumes the DataContext is always the thumbnail list view model. The
            // user's animation setting decides whether the hide slides or jumps.
            viewmodel.HideThumbnailView(SettingModel.UserProperties.General.IsUIAnimationEnabled);
        }
        #endregion

        #region [Event] ThumbnailListViewButton_Click
        private void ThumbnailListViewButton_Click(object sender, RoutedEventArgs e)
        {
            if (_dragStartPos != null)
            {
                return;
            }
            if (!this.AnimateCompleteEvent.WaitOne(0))
            {
                return;
            }
            var viewmodel = DataContext as PageThumbnailListViewModel;
            if (viewmodel != null)
            {
                // Reordering thumbnails by drag is enabled only when the current board type is
                // Color, and this is re-evaluated every time the list is toggled.
                viewmodel.AllowItemDrag = (viewmodel.MainWindowViewModel.CurrentBoardType == Model.DrawingObject.DrawingBoardType.Color);

                var useAnimation = SettingModel.UserProperties.General.IsUIAnimationEnabled;
                // Toggles the view: None becomes Normal, and any other view type becomes None.
                if (viewmodel.ViewType == PageThumbnailViewType.None)   //　非表示の時はサムネイル表示に
                {
                    viewmodel.ShowThumbnailView(PageThumbnailViewType.Normal, useAnimation);
                }
                else
                {
                    viewmodel.ShowThumbnailView(PageThumbnailViewType.None, useAnimation);
                }
            }
        }
        #endregion

        #region [Event] RecorderButton_Click
        private void RecorderButton_Click(object sender, RoutedEventArgs e)
        {
            if (_dragStartPos != null)
            {
                return;
            }
            if (!this.AnimateCompleteEvent.WaitOne(0))
            {
                return;
            }

            var viewmodel = DataContext as PageThumbnailListViewModel;
            if (viewmodel != null)
            {
                // Runs the main window's screen record command with a fresh PenID and no menu
                // position, the same parameter shape the command receives from other callers.
                var command = viewmodel.MainWindowViewModel.ScreenRecordCommand;
                var parameter = new CommandParameterCollection();
                parameter.Add(new PenID());
                parameter.Add(DrawingMenuPosition.None);
                command.Execute(parameter);
            }
        }

        #endregion

        #region [Event] ThumbListLeftScrollButton_Click
        private void ThumbListLeftScrollButton_Click(object sender, RoutedEventArgs e)
        {
            if (_dragStartPos != null)
            {
                return;
            }
            // The host panel is reached through IScrollInfo. If the panel does not implement it,
            // the cast yields null and the button does nothing.
            var verticalScroll = ItemsControlExtensions.GetItemsHostPanel(ThumbnailListView)as IScrollInfo;
            if (verticalScroll != null)
            {
                // Scrolls one line to the left. The right button below mirrors this with
                // LineRight.
                verticalScroll.LineLeft();
            }
        }
        #endregion


        #region [Event] ThumbListRightScrollButton_Click
        private void ThumbListRightScrollButton_Click(object sender, RoutedEventArgs e)
        {
            if (_dragStartPos != null)
            {
                return;
            }
            var verticalScrollViewer = ItemsControlExtensions.GetItemsHostPanel(ThumbnailListView)as IScrollInfo;
            if (verticalScrollViewer != null)
            {
                verticalScrollViewer.LineRight();
            }
        }
        #endregion

        #region [Event] Body_PreviewMouseLeftButtonDown

        /// <summary>
        /// Starts a drag-scroll only when the press lands on empty body space. Presses on buttons,
        /// on a thumbnail image or on its edit button return early so those elements keep their own
        /// click and item-drag behaviour.
        /// </summary>
        private void Body_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (_dragStartPos != null)
            {
                return;
            }
            var p = e.GetPosition((IInputElement)Body);
            var scrollButton = VisualExtensions.HitTest<RepeatButtonBase>(Body, p);
            if (scrollButton != null)
            {
                return;  // AllowsTransparency="True"が重く、ボタンのMouseDownが効かなくなる。その原因対策
            }
            var button = VisualExtensions.HitTest<ButtonBase>(Body, p);
            if (button != null)
            {
               return;  // AllowsTransparency="True"が重く、ボタンのMouseDownが効かなくなる。その原因対策
            }

            p = e.GetPosition((IInputElement)ThumbnailListView);
            // Hit testing in list-view coordinates finds the ListBoxItem under the pointer. Its
            // PageThumbnailItem then reports the thumbnail and edit-button rectangles in its own
            // coordinates.
            var listItem = ThumbnailListView.HitTest<ListBoxItem>(p);
            if (listItem != null)
            {
                var thumbnailItem = listItem.FindVisualChild<PageThumbnailItem>();
                if (thumbnailItem != null)
                {
                    var ptOnThumbnailItem = e.GetPosition(thumbnailItem);
                    if (thumbnailItem.ThumbnailBounds.Contains(ptOnThumbnailItem) ||
                        thumbnailItem.EditButtonBounds.Contains(ptOnThumbnailItem))
                    {
                        return; // サムネイルと削除ボタン上では以降の処理を除外
                    }
                }
            }

            // Records the start point in Body coordinates, matching the coordinates used in
            // PreviewMouseMove.
            _dragStartPos = e.GetPosition((IInputElement)Body);
            var itemsProvider = ItemsControlExtensions.GetItemsHostPanel(ThumbnailListView)as IScrollInfo;
            if (itemsProvider != null)
            {
                _dragStartScrollOffset = itemsProvider.HorizontalOffset;
            }

            // Capturing the mouse on Body makes move and up events arrive even when the pointer
            // leaves the panel, so the drag always ends in the button-up handler.
            Body.CaptureMouse();
        }
        #endregion

        #region [Event] Body_PreviewMouseLeftButtonUp
        private void Body_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (_dragStartPos == null)
            {
                return;
            }

            // Clearing the start point ends the drag and re-enables the click handlers, which all
            // test this field.
            _dragStartPos = null;
            _dragStartScrollOffset = 0;

            Body.ReleaseMouseCapture();
        }
        #endregion

        #region [Event] Body_PreviewMouseMove
        private void Body_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (_dragStartPos == null)
            {
                return;
            }

            var p = e.GetPosition((IInputElement)Body);
            var xOffset = p.X - _dragStartPos.Value.X;
            // Movement of 40 pixels or less in either direction is treated as a click rather than
            // a drag, and the offset is not changed.
            if (Math.Abs(xOffset) > 40)    // Mouse の動きが DownPos よりある程度離れないと Drag しない
            {
                var itemsProvider = ThumbnailListView.GetItemsHostPanel<PageThumbnailListItemsPanel>();
                var scrollInfoProvider = itemsProvider as IScrollInfo;
                if (scrollInfoProvider != null)
                {
                    // Full pitch of one item: its width plus its left and right margins.
                    var itemWidth = itemsProvider.ItemSize.Width + itemsProvider.ItemMargin.Left + itemsProvider.ItemMargin.Right;
                    // Dragging left gives a negative xOffset and so increases the offset, making
                    // content follow the pointer.
                    var offset = _dragStartScrollOffset - xOffset * _dragScrollOffsetFactor;
                    // Snaps the target offset to a whole item. For example, with pitch 130, start
                    // offset 260, factor 1 and a drag of -150, the offset is 410, 410 % 130 = 20,
                    // and the result is 390. A negative offset such as -50 gives remainder -50 and
                    // snaps to 0.
                    scrollInfoProvider.SetHorizontalOffset(offset - (offset % itemWidth));
                }
            }
        }
        #endregion

        #region [Event] ThumbnailListView_SelectionChanged

        private void ThumbnailListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // While drag-scrolling, selection changes do not scroll the list, so the drag offset
            // is not fought. Otherwise the first newly selected item is brought into view.
            if (_dragStartPos != null)
            {
                return;
            }

            if (e.AddedItems.Count > 0)
            {
                ThumbnailListView.ScrollIntoView(e.AddedItems[0]);
            }
        }
        #endregion

        #region [Event] ThumbnailListView_ItemDragStarting
        private void ThumbnailListView_ItemDragStarting(object sender, ItemDragStartingEventArgs e)
        {
            var viewmodel = (PageThumbnailListViewModel)DataContext;
            // Cancelling here stops item drag when there are fewer than 2 pages, since a single
            // page cannot be reordered.
            if (viewmodel.PageThumbnails.Count < 2) //ページが1ページのドラックおよびドロップを無効にする
            {
                e.Cancel = true;
            }
        }
        #endregion

        #region [Event] ThumbnailListView_ItemDragStarted
        private void ThumbnailListView_ItemDragStarted(object sender, ItemDragStartedEventArgs e)
        {
            var viewmodel = (PageThumbnailListViewModel)DataContext;
            // Pen/touch input and keyboard shortcuts are turned off in the main window for the
            // length of the item drag. ItemDragCompleted restores them, so the two handlers must
            // stay paired.
            viewmodel.MainWindowViewModel.IgnorePenTouch = true;
            viewmodel.MainWindowViewModel.IgnoreKeyboardShortCut = true;
            IsItemDragging = true;
        }
        #endregion

        #region [Event] ThumbnailListView_ItemDragCompleted
        private void ThumbnailListView_ItemDragCompleted(object sender, ItemDragCompletedEventArgs e)
        {
            var viewmodel = (PageThumbnailListViewModel)DataContext;
            if (e.Items != null && e.Items.Count > 0)
            {
                // Only the first dragged item is moved, to the drop index reported by the event.
                // If the cast fails, null is passed to MovePage.
                viewmodel.MovePage(e.Items[0] as PageThumbnailItemViewModel, e.Index);
            }
            viewmodel.MainWindowViewModel.IgnorePenTouch = false;
            viewmodel.MainWindowViewModel.IgnoreKeyboardShortCut = false;
            IsItemDragging = false;
        }
        #endregion

        #region [Event] ThumbnailListHeader_SizeChanged
        /// <summary>
        /// Keeps the panel's bottom edge fixed when the header height changes, by moving Top
        /// opposite to the change and adjusting Height by the same amount.
        /// </summary>
        private void ThumbnailListHeader_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            var viewmodel = this.DataContext as PageThumbnailListViewModel;
            if (viewmodel != null)
            {
                var top = Canvas.GetTop(this);
                // Growth is always applied. For example, header 40 to 60 with top 500 gives top
                // 480 and Height +20.
                if (e.PreviousSize.Height < e.NewSize.Height)
                {
                    var resUpdateTop = top - (e.NewSize.Height - e.PreviousSize.Height);
                    // Removing any running Top animation is needed, otherwise the animated value
                    // would override the local value set next.
                    BeginAnimation(Canvas.TopProperty, null);
                    Canvas.SetTop(this, resUpdateTop);
                    Height += e.NewSize.Height - e.PreviousSize.Height;
                }
                else if (viewmodel.ViewType != PageThumbnailViewType.None && e.PreviousSize.Height > e.NewSize.Height)
                {
                    var resUpdateTop = top + (e.PreviousSize.Height - e.NewSize.Height);
                    BeginAnimation(Canvas.TopProperty, null);
                    Canvas.SetTop(this, resUpdateTop);
                    Height -= e.PreviousSize.Height - e.NewSize.Height;
                }
            }
        }
        #endregion

        #region [Method] IPenTouchEventListener Members
        /// <summary>
        /// Each listener entry forwards to the matching internal handler with no PenInfo and turns
        /// any exception into false.
        /// </summary>
        bool IPenTouchEventListener.TouchDown(object sender, PenTouchEventArgs e)
        {
            try
            {
                return OnTouchDown(null, e);
            }
            catch (Exception)
            {
                return false;
            }
        }
        bool IPenTouchEventListener.TouchUp(object sender, PenTouchEventArgs e)
        {
            try
            {
                return OnTouchUp(null, e);
            }
            catch (Exception)
            {
                return false;
            }
        }
        bool IPenTouchEventListener.TouchMove(object sender, PenTouchEventArgs e)
        {
            try
            {
                return OnTouchMove(null, e);
            }
            catch (Exception)
            {
                return false;
            }
        }
        #endregion

        #region Public Property
        /// <summary>
        /// Signaled when no show/hide slide is running. PageThumbnailViewChangeAction resets it
        /// before starting a slide and sets it in the slide's Completed handler.
        /// </summary>
        public ManualResetEvent AnimateCompleteEvent
        {
            get;
            private set;
        }
        /// <summary>
        /// True between ItemDragStarted and ItemDragCompleted.
        /// </summary>
        public bool IsItemDragging
        {
            get;
            private set;
        }
        public UIElement OpenLeftBotton
        {
            get
            {
                return ThumbListOpenButtonL;
            }
        }
        public UIElement OpenRightButton
        {
            get
            {
                return ThumbListOpenButtonR;
            }
        }
        #endregion

        /// <summary>
        /// Hit test for the whole panel. Bounds of both header parts and the body are mapped into
        /// this control's space, then shifted by its Canvas Left/Top, so pos is expected in the
        /// parent canvas's coordinates.
        /// </summary>
        public bool InRange(Point pos)
        {
            var contentL = VisualTreeHelper.GetContentBounds(HeaderL);
            var contentR = VisualTreeHelper.GetContentBounds(HeaderR);
            // The body uses descendant bounds rather than content bounds, so its thumbnails are
            // included in the area.
            var contentB = VisualTreeHelper.GetDescendantBounds(Body);
            contentL = HeaderL.TransformToAncestor(this).TransformBounds(contentL);
            contentR = HeaderR.TransformToAncestor(this).TransformBounds(contentR);
            contentB = Body.TransformToAncestor(this).TransformBounds(contentB);

            var offset = new Vector(Canvas.GetLeft(this), Canvas.GetTop(this));
            contentL.Offset(offset);
            contentR.Offset(offset);
            contentB.Offset(offset);

            return contentL.Contains(pos) || contentR.Contains(pos) || contentB.Contains(pos);
        }
        /// <summary>
        /// Pulls the scroll position back so the visible row ends at the last item instead of
        /// showing empty slots past it. The selected index is used only to skip the work when
        /// nothing is selected.
        /// </summary>
        public void AdjustScrollOffset()
        {
            var selectdIndex = ThumbnailListView.SelectedIndex;
            if (selectdIndex < 0)  //選択中なし
            {
                return;
            }
            var itemsProvider = ThumbnailListView.GetItemsHostPanel<PageThumbnailListItemsPanel>();
            // Index of the first visible item, truncated. For example, offset 650 with item width
            // 130 gives 5.
            var firstPageIndex = (int)(itemsProvider.HorizontalOffset / itemsProvider.GetItemSize().Width);

            //スクロール中に選択中のサムネイルの位置を調整する
            //調整しないと選択の切り替え時にしばらく止まることがある
            DispatcherHelper.DoEvents();

            // Continuing the example: 4 items per row and 7 items total give a last index of
            // min(9, 7) = 7.
            var itemsCount = itemsProvider.GetHorizontalItemCount();                //現在の表示一列当たりの個数
            var lastpageIndex = Math.Min(firstPageIndex + itemsCount, itemsProvider.GetItemCount());

            // The new first index is 7 - 4 = 3, floored at 0, so the offset becomes 3 × 130 = 390.
            itemsCount = Math.Max(lastpageIndex - itemsCount, 0);   //一列分の表示で正しい位置にローテート
            itemsProvider.SetHorizontalOffset(itemsCount * itemsProvider.GetItemSize().Width);
        }
        #region Internal Method
        /// <summary>
        /// Updates hover and pressed states of the header buttons for a pen or touch down at a
        /// screen position. It does nothing while any of the four side menus is being dragged, and
        /// it always returns false.
        /// </summary>
        bool OnTouchDown(PenInfo penInfo, PenTouchEventArgs e)
        {
            var mainWindow = this.FindVisualAncestor<MainWindow>();
            if (mainWindow != null)
            {
                if (mainWindow._menuL.IsDragging || mainWindow._menuR.IsDragging || mainWindow._menuTabL.IsDragging || mainWindow._menuTabR.IsDragging)
                {
                    return false;
                }
            }
            var pos = new Point(e.Location.X, e.Location.Y);
            // Each flag is true when pos is over the left or right menu and that menu is above
            // this panel. Buttons given a true flag are forced to not hovered and not pressed.
            var inRangeLeftMenu = this.InRangeLeftMenu(pos);
            var inRangeRightMenu = this.InRangeRightMenu(pos);

            // Hover is updated only for the mouse pointer. Pressed state below is updated for
            // every pen type.
            if (e.PenID.Type == PenIDType.Mouse)
            {
                SetMouseOver(ThumbListOpenButtonL, pos, e.PenID, inRangeLeftMenu);
                SetMouseOver(ThumbListOpenButtonR, pos, e.PenID, inRangeRightMenu);
                SetMouseOver(RecorderButton, pos, e.PenID, inRangeLeftMenu);
                SetMouseOver(ThumbListLeftScrollButton, pos, e.PenID, inRangeLeftMenu);
                SetMouseOver(ThumbListRightScrollButton, pos, e.PenID, inRangeRightMenu);
                SetMouseOver(CloseLeftButton, pos, e.PenID, inRangeRightMenu);
                SetMouseOver(CloseRightButton, pos, e.PenID, inRangeRightMenu);
            }

            SetPressed(ThumbListOpenButtonL, pos, e.PenID, inRangeLeftMenu);
            SetPressed(ThumbListOpenButtonR, pos, e.PenID, inRangeRightMenu);
            SetPressed(RecorderButton, pos, e.PenID, inRangeLeftMenu);
            SetPressed(ThumbListLeftScrollButton, pos, e.PenID, inRangeLeftMenu);
            SetPressed(ThumbListRightScrollButton, pos, e.PenID, inRangeRightMenu);
            SetPressed(CloseLeftButton, pos, e.PenID, inRangeRightMenu);
            SetPressed(CloseRightButton, pos, e.PenID, inRangeRightMenu);
            return false;
        }
        /// <summary>
        /// Removes this pen's pressed registration from every header button. For the mouse it also
        /// clears hover, since a mouse release ends the interaction that OnTouchDown started. It
        /// always returns false.
        /// </summary>
        bool OnTouchUp(PenInfo penInfo, PenTouchEventArgs e)
        {
            ReleasePressed(ThumbListOpenButtonL, e.PenID);
            ReleasePressed(ThumbListOpenButtonR, e.PenID);
            ReleasePressed(RecorderButton, e.PenID);
            ReleasePressed(ThumbListLeftScrollButton, e.PenID);
            ReleasePressed(ThumbListRightScrollButton, e.PenID);
            ReleasePressed(CloseLeftButton, e.PenID);
            ReleasePressed(CloseRightButton, e.PenID);

            if (e.PenID.Type == PenIDType.Mouse)
            {
                ThumbListOpenButtonL.SetMouseOver(false, e.PenID);
                ThumbListOpenButtonR.SetMouseOver(false, e.PenID);
                RecorderButton.SetMouseOver(false, e.PenID);
                ThumbListLeftScrollButton.SetMouseOver(false, e.PenID);
                ThumbListRightScrollButton.SetMouseOver(false, e.PenID);
                CloseLeftButton.SetMouseOver(false, e.PenID);
                CloseRightButton.SetMouseOver(false, e.PenID);
            }
            return false;
        }
        /// <summary>
        /// Re-evaluates hover on every move using the same menu-overlap flags as OnTouchDown. It
        /// does not change pressed state.
        /// </summary>
        bool OnTouchMove(PenInfo penInfo, PenTouchEventArgs e)
        {
            var mainWindow = this.FindVisualAncestor<MainWindow>();
            if (mainWindow != null)
            {
                if (mainWindow._menuL.IsDragging || mainWindow._menuR.IsDragging || mainWindow._menuTabL.IsDragging || mainWindow._menuTabR.IsDragging)
                {
                    return false;
                }
            }
            var pos = new Point(e.Location.X, e.Location.Y);
            var inRangeLeftMenu = InRangeLeftMenu(pos);
            var inRangeRightMenu = InRangeRightMenu(pos);
            SetMouseOver(ThumbListOpenButtonL, pos, e.PenID, inRangeLeftMenu);
            SetMouseOver(ThumbListOpenButtonR, pos, e.PenID, inRangeRightMenu);
            SetMouseOver(RecorderButton, pos, e.PenID, inRangeLeftMenu);
            SetMouseOver(ThumbListLeftScrollButton, pos, e.PenID, inRangeLeftMenu);
            SetMouseOver(ThumbListRightScrollButton, pos, e.PenID, inRangeRightMenu);
            SetMouseOver(CloseLeftButton, pos, e.PenID, inRangeRightMenu);
            SetMouseOver(CloseRightButton, pos, e.PenID, inRangeRightMenu);
            return false;
        }

        /// <summary>
        /// True only when the left menu is visible, contains pos, and has a higher ZIndex than this
        /// panel. A lower or equal ZIndex means the panel is on top and keeps the input.
        /// </summary>
        bool InRangeLeftMenu(Point pos)
        {
            var MainWindow = this.FindVisualAncestor<MainWindow>();
            if (MainWindow == null)
            {
                return false;
            }
            if (MainWindow._menuL.IsVisible && MainWindow._menuL.InRange(pos))
            {
                if (Panel.GetZIndex(this) < Panel.GetZIndex(MainWindow._menuL))
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Same test as InRangeLeftMenu, applied to the right menu.
        /// </summary>
        bool InRangeRightMenu(Point pos)
        {
            var MainWindow = this.FindVisualAncestor<MainWindow>();
            if (MainWindow == null)
            {
                return false;
            }
            if (MainWindow._menuR.IsVisible && MainWindow._menuR.InRange(pos))
            {
                if (Panel.GetZIndex(this) < Panel.GetZIndex(MainWindow._menuR))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Hovered only when no menu covers the point, the button is visible and enabled, its
        /// screen rectangle contains pos, and it reports it can take hover. A false result is still
        /// sent, which clears hover for this pen.
        /// </summary>
        void SetMouseOver(ButtonBase button, Point pos, PenID penId, bool inRangeMenu)
        {
            var mouseOver = false;
            if (!inRangeMenu && button.IsVisible && button.IsEnabled)
            {
                if (button.GetRectOnScreen().Contains(pos))
                {
                    if (button.IsCanMouseOverButton())
                    {
                        mouseOver = true;
                    }
                }
            }
            button.SetMouseOver(mouseOver, penId);
        }
        /// <summary>
        /// Same as the ButtonBase overload but without the IsCanMouseOverButton check.
        /// </summary>
        void SetMouseOver(RepeatButtonBase button, Point pos, PenID penId, bool inRangeMenu)
        {
            var mouseOver = false;
            if (!inRangeMenu && button.IsVisible && button.IsEnabled)
            {
                if (button.GetRectOnScreen().Contains(pos))
                {
                    mouseOver = true;
                }
            }
            button.SetMouseOver(mouseOver, penId);
        }
        /// <summary>
        /// Sets or clears the pressed state for this pen from the same visibility, enabled, menu
        /// and screen-rectangle tests used for hover.
        /// </summary>
        void SetPressed(ButtonBase button, Point pos, PenID penId, bool inRangeMenu)
        {
            var pressed = false;
            if (!inRangeMenu && button.IsVisible && button.IsEnabled)
            {
                if (button.GetRectOnScreen().Contains(pos))
                {
                    pressed = true;
                }
            }
            button.SetPressed(pressed, penId);
        }
        void SetPressed(RepeatButtonBase button, Point pos, PenID penId, bool inRangeMenu)
        {
            var pressed = false;
            if (!inRangeMenu && button.IsVisible && button.IsEnabled)
            {
                if (button.GetRectOnScreen().Contains(pos))
                {
                    pressed = true;
                }
            }
            button.SetPressed(pressed, penId);
        }
        /// <summary>
        /// Hidden or disabled buttons are skipped, so any pen registration they hold stays in place
        /// until a later release while they are visible and enabled.
        /// </summary>
        void ReleasePressed(ButtonBase button, PenID penId)
        {
            if (button.IsVisible && button.IsEnabled)
            {
                button.RemoveButtonPressedPenId(penId);
            }
        }
        void ReleasePressed(RepeatButtonBase button, PenID penId)
        {
            if (button.IsVisible && button.IsEnabled)
            {
                button.RemoveButtonPressedPenId(penId);
            }
        }
        #endregion
    }

    /// <summary>
    /// Trigger action that re-docks the main window's thumbnail panel at the canvas bottom with the
    /// canvas width, then refreshes the thumbnails.
    /// </summary>
    internal class PageThumbnailViewArrangeAction : TriggerAction<FrameworkElement>
    {
        public static readonly DependencyProperty CanvasBoundsProperty =
            DependencyProperty.Register(
                "CanvasBounds",
                typeof(Rect),
                typeof(PageThumbnailViewArrangeAction),
                new UIPropertyMetadata(default(Rect)));


        /// <summary>キャンバスの大きさを取得または設定します。</summary>
        public Rect CanvasBounds
        {
            get { return (Rect)GetValue(CanvasBoundsProperty); }
            set { SetValue(CanvasBoundsProperty, value); }
        }

        public PageThumbnailViewArrangeAction()
            : base()
        {
        }

        protected override void Invoke(object parameter)
        {
            var mainWindow = base.AssociatedObject.FindVisualAncestor<MainWindow>();
            if (mainWindow == null)
            {
                return;
            }
            var viewmodel = mainWindow.PageThumbPanel.DataContext as PageThumbnailListViewModel;
            if (viewmodel == null)
            {
                return;
            }
            mainWindow.PageThumbPanel.Width = CanvasBounds.Width;
            // Top is placed so the header, plus the body when shown, ends at the canvas bottom.
            // For example, bottom 1080, header 40 and body 200 give 840.
            var y = (-mainWindow.PageThumbPanel.Header.ActualHeight);
            if (viewmodel.ViewType != PageThumbnailViewType.None)
            {
                y -= mainWindow.PageThumbPanel.Body.ActualHeight;
            }
            // Clears any Left/Top animations so the local values set next take effect.
            mainWindow.PageThumbPanel.BeginAnimation(Canvas.LeftProperty, null);
            mainWindow.PageThumbPanel.BeginAnimation(Canvas.TopProperty, null);
            Canvas.SetLeft(mainWindow.PageThumbPanel, 0);
            Canvas.SetTop(mainWindow.PageThumbPanel, CanvasBounds.Bottom + y);
            viewmodel.UpdateThumbnails(false);
        }
    }
    /// <summary>
    /// Handles PageThumbnailViewChangeMessage by sliding the thumbnail panel up to show its body or
    /// down so only the header remains.
    /// </summary>
    internal class PageThumbnailViewChangeAction : InteractionMessageAction<MainWindow>
    {

        public static readonly DependencyProperty CanvasBoundsProperty =
            DependencyProperty.Register(
                "CanvasBounds",
                typeof(Rect),
                typeof(PageThumbnailViewChangeAction),
                new UIPropertyMetadata(default(Rect)));
        public Rect CanvasBounds
        {
            get { return (Rect)GetValue(CanvasBoundsProperty); }
            set { SetValue(CanvasBoundsProperty, value); }
        }
        public PageThumbnailViewChangeAction()
            : base()
        {
        }
        /// <summary>
        /// Returns false for other message types and while a previous slide is still running.
        /// Otherwise it returns true after starting or applying the move.
        /// </summary>
        protected override bool InvokeAction(InteractionMessage message)
        {
            var msg = message as PageThumbnailViewChangeMessage;
            if (msg == null)
            {
                return false;
            }
            var pageThumbPanel = base.AssociatedObject.PageThumbPanel;
            var pageThumbPanelVM = (PageThumbnailListViewModel)pageThumbPanel.DataContext;
            if (!pageThumbPanel.AnimateCompleteEvent.WaitOne(0))
            {
                return false;
            }

            // 表示/非表示切り替え
            var x = Canvas.GetTop(pageThumbPanel);
            var y = 0.0;
            if (msg.ViewType != PageThumbnailViewType.None)
            {
                // Showing raises the panel from its current top by the body height. Hiding places
                // the top so only the header remains above the canvas bottom.
                y = x - pageThumbPanel.Body.ActualHeight;
            }
            else
            {
                y = ((Rect)CanvasBounds).Bottom - pageThumbPanel.Header.ActualHeight;
            }
            if (msg.IsAnimation)
            {
                // Animates Top from its current value to the target over 200 ms. The view model's
                // ViewType is set only on completion, so the view type keeps its old value until
                // the slide ends.
                var da = new DoubleAnimation(x, y, new Duration(TimeSpan.FromMilliseconds(200)));
                da.Completed += (sender, e) =>
                {
                    pageThumbPanelVM.ViewType = msg.ViewType;
                    pageThumbPanel.AnimateCompleteEvent.Set();
                };

                // Reset comes before the animation starts, so clicks and further messages are
                // refused from the moment the slide begins until Completed sets the event again.
                pageThumbPanel.AnimateCompleteEvent.Reset();
                pageThumbPanel.BeginAnimation(Canvas.TopProperty, da);
            }
            else
            {
                // Without animation, any running Top animation is removed first so the local value
                // applies, and ViewType changes immediately.
                pageThumbPanel.BeginAnimation(Canvas.TopProperty, null);
                Canvas.SetTop(pageThumbPanel, y);
                pageThumbPanelVM.ViewType = msg.ViewType;
            }
            return true;
        }
    }
}
