/*
 * A page thumbnail control that draws its own picture in OnRender from the view model's Image.
 * While no image exists and the image has not been marked invalid, a 500 ms background timer keeps
 * invalidating the control, and a centered throbber is drawn in the thumbnail area. The timer
 * stops once an image or the invalid flag shows up, or when the control unloads. The page number
 * text block's size fixes the control size and the thumbnail rectangle beneath the number. The
 * edit button opens a context menu only on Color boards. While the menu is open, panels and pen
 * events are disabled, and a chosen menu item's command runs only after the menu has closed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using WhiteBoard.Model.DrawingObject;
using WhiteBoard.Model.Settings;
using WhiteBoard.Model.Utility;
using WpfApplicationFramework;
using WpfApplicationFramework.View;

namespace WhiteBoard.View
{
    /// <summary>
    /// PageThumbnailItem.xaml の相互作用ロジック
    /// </summary>
    internal partial class PageThumbnailItem : UserControl
    {
        #region Private Field

        /// <summary>
        /// Created together with the timer and cleared with it, so it is non-null whenever the
        /// timer is.
        /// </summary>
        private Throbber _throbber;
        /// <summary>
        /// A non-null value means a thumbnail is still awaited and the control is being polled for
        /// redraws.
        /// </summary>
        private DispatcherTimer _thumbUpdateTimer;
        /// <summary>
        /// Assigned only when the page number text block changes size. Until then it is the zero
        /// rectangle, so the throbber is skipped.
        /// </summary>
        private Rect _thumbBounds;
        /// <summary>
        /// The command picked from the context menu. It is stored by the item click handlers and
        /// run and cleared when the menu closes.
        /// </summary>
        private ICommand _contextMenuCommand;
        /// <summary>
        /// True between a handled Opened and its matching Closed, so each handler does its work
        /// once per open and close cycle.
        /// </summary>
        private bool _isOpen;

        #endregion

        public PageThumbnailItem()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// サムネイルのwidth
        /// </summary>
        public double ThumbnailWidth
        {
            get { return (double)GetValue(ThumbnailWidthProperty); }
            set { SetValue(ThumbnailWidthProperty, value); }
        }
        /// <summary>
        /// The default of 160 wide by 90 high is read only in PageNumberTextBlock_SizeChanged. A
        /// later change takes effect only the next time the text block resizes.
        /// </summary>
        public static readonly DependencyProperty ThumbnailWidthProperty =
            DependencyProperty.Register("ThumbnailWidth", typeof(double), typeof(PageThumbnailItem),
                new UIPropertyMetadata(160d));

        /// <summary>
        /// サムネイルのheight
        /// </summary>
        public double ThumbnailHeight
        {
            get { return (double)GetValue(ThumbnailHeightProperty); }
            set { SetValue(ThumbnailHeightProperty, value); }
        }
        public static readonly DependencyProperty ThumbnailHeightProperty =
            DependencyProperty.Register("ThumbnailHeight", typeof(double), typeof(PageThumbnailItem),
                new UIPropertyMetadata(90d));

        /// <summary>
        /// ドラッグ時のアドーナーであるか否か
        /// </summary>
        /// <value>
        /// <para>true: ドラッグ時のアドーナーである</para>
        /// <para>false: ドラッグ時のアドーナーでない</para>
        /// </value>
        public bool IsForDragAdorner
        {
            get { return (bool)GetValue(IsForDragAdornerProperty); }
            set { SetValue(IsForDragAdornerProperty, value); }
        }
        public static readonly DependencyProperty IsForDragAdornerProperty =
            DependencyProperty.Register("IsForDragAdorner", typeof(bool), typeof(PageThumbnailItem),
                new UIPropertyMetadata(false));

        /// <summary>
        /// サムネイルの境界
        /// </summary>
        public Rect ThumbnailBounds
        {
            // The rectangle in this control's own coordinates where the thumbnail or throbber is
            // drawn, below the page number.
            get { return _thumbBounds; }
        }

        /// <summary>
        /// 編集ボタンの境界
        /// </summary>
        public Rect EditButtonBounds
        {
            get
            {
                // Both rectangles are in screen coordinates, so subtracting gives the button's
                // offset from the item's top-left corner. For example, an item at (100,200) and a
                // button at (260,210) give (160,10). PointToScreen needs the control to be
                // attached to a presentation source.
                var itemRect = GetRectOnScreen(this);
                var btnRect = GetRectOnScreen(this.PageEditMenuButton);

                return new Rect(btnRect.X - itemRect.X,
                                btnRect.Y - itemRect.Y,
                                btnRect.Width,
                                btnRect.Height);
            }
        }

        #region MonitorThumbnailUpdate Method

        /// <summary>
        /// サムネイルあるいはthrobberを描画します。
        /// </summary>
        /// <param name="dc">描画コンテキスト</param>
        protected override void OnRender(DrawingContext dc)
        {
            base.OnRender(dc);

            // Thumbnail
            var thumb = (BitmapSource)null;
            // A list of view models can also serve as the DataContext. In that case the first one
            // is drawn, and an empty list leaves vm null so the throbber path is taken.
            var vm = this.DataContext as PageThumbnailItemViewModel;
            if (vm == null)
            {
                var vms = this.DataContext as IList<PageThumbnailItemViewModel>;
                if (vms != null && 0 < vms.Count)
                {
                    vm = vms[0];
                }
            }

            if (vm != null)
            {
                thumb = vm.Image;
            }

            // Thumbnail あるいはサムネイル無効（時間切れ）
            if (thumb != null || (vm != null && vm.IsImageInvalid))
            {
                // タイマー停止
                if (_thumbUpdateTimer != null)
                {
                    // An image, or the invalid flag, ends the wait, so polling stops and the
                    // throbber is released. vm is non-null here because thumb can only be set
                    // through it.
                    _thumbUpdateTimer.Stop();
                    _thumbUpdateTimer = null;
                }
                _throbber = null;
                // An invalid image passes null, which makes DrawThumbnail draw a white box with a
                // red diagonal instead of a picture.
                DrawThumbnail(dc, _thumbBounds, !vm.IsImageInvalid ? thumb : null);
                return;
            }

            // Thumbnail なし

            //タイマーが無ければ
            if (_thumbUpdateTimer == null)
            {
                // On the first render without an image, this only starts the throbber and timer
                // and draws nothing. Each tick invalidates the control, and later passes fall
                // through to DrawThrobber. Background priority lets the ticks yield to input and
                // rendering work.
                _throbber = new Throbber();
                // サムネイル更新のタイマーを作成
                _thumbUpdateTimer = new DispatcherTimer(DispatcherPriority.Background, Dispatcher);
                // Interval 500msec
                _thumbUpdateTimer.Interval = TimeSpan.FromMilliseconds(500);
                // Tick
                _thumbUpdateTimer.Tick += (sender, e) =>
                {
                    InvalidateVisual();
                };
                _thumbUpdateTimer.Start();

                return;
            }

            // Skipped until the text block has reported its size, because a zero-sized rectangle
            // would leave nothing to draw into.
            if (0 < _thumbBounds.Width && 0 < _thumbBounds.Height)
            {
                DrawThrobber(dc, _thumbBounds);
            }
        }

        #endregion

        #region Event Handler

        /// <summary>
        /// データコンテキストが変化したときのイベントハンドラです。
        /// </summary>
        private void PageThumbnailItem_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Moves the subscription from the old view model to the new one, so only the current
            // view model's Image changes trigger redraws and the old one no longer holds a handler
            // pointing at this control.
            var oldObj = e.OldValue as INotifyPropertyChanged;
            if (oldObj != null)
            {
                oldObj.PropertyChanged -= this.ViewModel_PropertyChanged;
            }

            var newObj = e.NewValue as INotifyPropertyChanged;
            if (newObj != null)
            {
                newObj.PropertyChanged += this.ViewModel_PropertyChanged;
            }
        }

        /// <summary>
        /// プロパティが変更された時のイベントハンドラです。
        /// </summary>
        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // ディスプレイ情報の更新
            var vm = sender as PageThumbnailItemViewModel;
            if (vm != null)
            {
                // Only an Image change triggers a redraw here. A change to IsImageInvalid alone is
                // picked up on the next timer tick.
                if (e.IsEqual(() => vm.Image))
                {
                    InvalidateVisual();
                }
            }
        }

        private void PageThumbnailItem_Unloaded(object sender, RoutedEventArgs e)
        {
            // Stops the ticks that would otherwise keep invalidating a detached control. If the
            // control loads again, the null timer makes OnRender start a new one.
            if (_throbber != null)
            {
                _throbber = null;
            }
            // サムネイル更新のタイマー停止
            if (_thumbUpdateTimer != null)
            {
                _thumbUpdateTimer.Stop();               
                _thumbUpdateTimer = null;
            }
        }

        /// <summary>
        /// PageThumbnailItemのMouseDoubleClickイベントハンドラ
        /// </summary>
        /// <param name="sender">イベント送信オブジェクト</param>
        /// <param name="e">ルーティングイベントハンドラ</param>
        private void PageThumbnailItem_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var vm = this.DataContext as PageThumbnailItemViewModel;
            if (vm == null)
            {
                return;
            }

            // A double click does something only in the full-screen thumbnail view, and animates
            // the hide according to the user's UI animation setting.
            if (vm.PageThumbnailListViewModel.ViewType == PageThumbnailViewType.FullScreen)
            {
                // サムネイルを隠す
                vm.PageThumbnailListViewModel.HideThumbnailView(SettingModel.UserProperties.General.IsUIAnimationEnabled);
            }
        }

        /// <summary>
        /// PageNumberTextBlockのSizeChangedイベントハンドラ
        /// </summary>
        /// <param name="sender">イベント送信オブジェクト</param>
        /// <param name="e">サイズ変更イベントハンドラ</param>
        private void PageNumberTextBlock_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // 画面サイズが変わるのでサイズ更新
            Width = this.ThumbnailWidth + this.PageEditMenuButton.ActualWidth;
            // The edit button sits beside the thumbnail, and the page number sits above it. With
            // the default 160x90 size and a 20-high text block, the control is 110 high and the
            // thumbnail rectangle is (0,20,160,90). The button's ActualWidth is read at this
            // moment, and a value of 0 leaves the control width at 160.
            Height = this.ThumbnailHeight + e.NewSize.Height;

            _thumbBounds = new Rect(0, e.NewSize.Height, this.ThumbnailWidth, this.ThumbnailHeight);
        }

        /// <summary>
        /// 編集メニューボタンのClickイベントハンドラ
        /// </summary>
        /// <param name="sender">イベント送信オブジェクト</param>
        /// <param name="e">ルーティングイベントハンドラ</param>
        private void PageEditMenuButton_Click(object sender, RoutedEventArgs e)
        {
            var btn = sender as Button;
            if (btn == null)
            {
                return;
            }
            // PageContextMenu_Closed resets the menu's DataContext to null, so a non-null value
            // means the previous open and close cycle has not finished.
            if (btn.ContextMenu.DataContext != null)
            {
                // Closeが完了していない状態の場合弾く
                return;
            }

            var vm = btn.DataContext as PageThumbnailItemViewModel;
            if (vm == null)
            {
                return;
            }

            try
            {
                var board = vm.PageThumbnailListViewModel.MainWindowViewModel.CurrentBoard;
                // On any board type other than Color, clicking the button does nothing.
                if (board.Type == DrawingBoardType.Color)
                {
                    // 可動域チェックを回避するために座標を表示位置指定(ローカル)
                    PInvokeUtil.POINT point;
                    // The cursor's screen position is taken before the menu opens and stored in
                    // MessageBox.DisplayPosition.
                    PInvokeUtil.GetCursorPos(out point);
                    MessageBox.DisplayPosition = new Point?(new Point(point.X, point.Y));

                    // The DataContext is set before IsOpen, which also arms the busy guard above.
                    // If an exception occurs, the catch clears it so the button is not left locked
                    // out.
                    btn.ContextMenu.DataContext = this.DataContext;
                    btn.ContextMenu.IsOpen = true;
                }
            }
            catch (Exception)
            {
                btn.ContextMenu.DataContext = null;
            }
        }

        /// <summary>
        /// 編集メニューの開示イベントハンドラ
        /// </summary>
        /// <param name="sender">イベント送信オブジェクト</param>
        /// <param name="e">ルーティングイベントハンドラ</param>
        private void PageContextMenu_Opened(object sender, RoutedEventArgs e)
        {
            // A repeated Opened before Closed is ignored, so the disabling steps run once.
            if (_isOpen)
            {
                return;
            }

            // タッチで離脱できない場合があるのでタッチを無効化
            var mainWindow = this.FindVisualAncestor<MainWindow>();
            if (mainWindow != null)
            {
                var mainWindowVM = mainWindow.DataContext as MainWindowViewModel;
                if (mainWindowVM != null)
                {
                    mainWindowVM.ObjectForceComplete(true);
                }

                // 操作禁止
                mainWindow.EnableCapturePanel(false);
                mainWindow.EnableRecorderPanel(false);
                mainWindow.EnableEducationToolsPanel(false);
            }

            // 操作禁止（ページ送り）
            var pageVM = this.DataContext as PageThumbnailItemViewModel;
            // Pen events for page turning stay disabled until the menu closes.
            pageVM.PageThumbnailListViewModel.DisablePenEvent(true);

            // Clears any leftover choice, so only an item clicked during this opening runs.
            _contextMenuCommand = null;
            _isOpen = true;
        }

        /// <summary>
        /// 編集メニューが閉じられたときのイベントハンドラ
        /// </summary>
        /// <param name="sender">イベント送信オブジェクト</param>
        /// <param name="e">ルーティングイベントハンドラ</param>
        private void PageContextMenu_Closed(object sender, RoutedEventArgs e)
        {
            // A Closed with no matching handled Opened is ignored, so nothing is enabled twice.
            if (!_isOpen)
            {
                return;
            }

            try
            {
                ((ContextMenu)sender).DataContext = null;

                var pageVM = this.DataContext as PageThumbnailItemViewModel;
                // Undoes the disabling done in PageContextMenu_Opened: pen events first, then the
                // panels.
                pageVM.PageThumbnailListViewModel.DisablePenEvent(false);

                var mainWindow = this.FindVisualAncestor<MainWindow>();
                if (mainWindow != null)
                {
                    mainWindow.EnableCapturePanel(true);
                    mainWindow.EnableRecorderPanel(true);
                    mainWindow.EnableEducationToolsPanel(true);
                }

                if (_contextMenuCommand != null)
                {
                    // The field is cleared before Execute, so a nested open and close during
                    // execution cannot run the same command again. The command runs only after the
                    // menu is closed and the controls are re-enabled, and it always gets a null
                    // parameter.
                    var cmd = _contextMenuCommand;
                    _contextMenuCommand = null;
                    cmd.Execute(null);
                }
            }
            finally
            {
                // Resetting in finally keeps a failure above from making every later Opened be
                // ignored.
                _isOpen = false;
            }
        }

        /// <summary>
        /// ページ削除メニュー選択のイベントハンドラ
        /// </summary>
        /// <param name="sender">イベント送信オブジェクト</param>
        /// <param name="e">ルーティングイベントハンドラ</param>
        private void PageDeleteMenuItem_Click(object sender, RoutedEventArgs e)
        {
            var vm = this.DataContext as PageThumbnailItemViewModel;
            if (vm != null)
            {
                // This only records the choice, and PageContextMenu_Closed executes it. If more
                // than one item is clicked before closing, the last click wins.
                _contextMenuCommand = vm.PageDeleteCommand;
            }
        }

        /// <summary>
        /// ページ複製メニュー選択のイベントハンドラ
        /// </summary>
        /// <param name="sender">イベント送信オブジェクト</param>
        /// <param name="e">ルーティングイベントハンドラ</param>
        private void PageCopyMenuItem_Click(object sender, RoutedEventArgs e)
        {
            var vm = this.DataContext as PageThumbnailItemViewModel;
            if (vm != null)
            {
                // Recorded like the delete command, and run when the menu closes.
                _contextMenuCommand = vm.PageCopyCommand;
            }
        }

        /// <summary>
        /// ページ挿入メニュー選択のイベントハンドラ
        /// </summary>
        /// <param name="sender">イベント送信オブジェクト</param>
        /// <param name="e">ルーティングイベントハンドラ</param>
        private void PageInsertMenuItem_Click(object sender, RoutedEventArgs e)
        {
            var vm = this.DataContext as PageThumbnailItemViewModel;
            if (vm != null)
            {
                // Recorded like the delete command, and run when the menu closes.
                _contextMenuCommand = vm.PageInsertCommand;
            }
        }

        #endregion

        #region Private Method

        /// <summary>
        /// サムネイルを描画する
        /// </summary>
        /// <param name="bounds"></param>
        private void DrawThumbnail(DrawingContext dc, Rect bounds, BitmapSource thumbnail)
        {
            // The image is fitted inside the bounds with its aspect ratio kept and is centered.
            // The black rectangle drawn first fills the leftover bars.
            if (thumbnail != null)
            {
                var rect = bounds;
                dc.DrawRectangle(Brushes.Black, new Pen(Brushes.Black, 1), rect);

                // Cross-multiplying compares aspect ratios without dividing. For a 160x90 area and
                // a 1024x768 image, 160*768=122880 is not equal to 90*1024=92160, so the image is
                // refitted. Width first gives a height of 120, which exceeds 90, so the size
                // becomes 120x90 and the X offset becomes (160-120)/2=20.
                if (rect.Width * thumbnail.PixelHeight != rect.Height * thumbnail.PixelWidth)
                {
                    var newRect = new Rect();
                    if (thumbnail.PixelWidth >= thumbnail.PixelHeight)
                    { // 横長が優先
                        newRect.Width = rect.Width;
                        newRect.Height = thumbnail.PixelHeight * (rect.Width / thumbnail.PixelWidth);
                        if (newRect.Height > rect.Height)
                        {
                            newRect.Width = thumbnail.PixelWidth * (rect.Height / thumbnail.PixelHeight);
                            newRect.Height = rect.Height;
                        }
                    }
                    else
                    {
                        newRect.Width = thumbnail.PixelWidth * (rect.Height / thumbnail.PixelHeight);
                        newRect.Height = rect.Height;
                        if (newRect.Width > rect.Width)
                        {
                            newRect.Width = rect.Width;
                            newRect.Height = thumbnail.PixelHeight * (rect.Width / thumbnail.PixelWidth);
                        }
                    }
                    newRect.X = rect.X + (rect.Width - newRect.Width) / 2;
                    newRect.Y = rect.Y + (rect.Height - newRect.Height) / 2;
                    rect = newRect;
                }
                dc.DrawImage(thumbnail, rect);
            }
            else
            {
                // Image
                dc.DrawRectangle(Brushes.White, new Pen(Brushes.Black, 1), bounds);
                // The diagonal runs from top-right to bottom-left, inset by 2 so the 4-wide pen
                // stays inside the box.
                dc.DrawLine(new Pen(Brushes.Red, 4), bounds.TopRight + new Vector(-2, 2), bounds.BottomLeft + new Vector(2, -2));
            }
        }

        /// <summary>
        /// throbberを描く
        /// </summary>
        /// <param name="dc"></param>
        /// <param name="bounds"></param>
        private void DrawThrobber(DrawingContext dc, Rect bounds)
        {
            // 背景
            dc.DrawRectangle(Brushes.White, new Pen(Brushes.Black, 1), bounds);
            // Throbber
            var rct = new Rect()
            {
                X = bounds.X + (bounds.Width - 32) / 2,
                Y = bounds.Y + (bounds.Height - 32) / 2,
                Width = 32,
                Height = 32
            };
            // The 32x32 throbber is centered, so a (0,20,160,90) area puts it at (64,49).
            // _throbber is non-null here because OnRender reaches this point only while the timer,
            // created alongside it, exists.
            _throbber.Draw(dc, rct);
        }

        /// <summary>
        /// WhiteBoard上のコントロールの表示位置を取得する
        /// </summary>
        /// <param name="control">コントロール</param>
        /// <returns>(Rect)表示位置</returns>
        private Rect GetRectOnScreen(UIElement control)
        {
            // Gives the control's top-left corner in screen coordinates together with its render
            // size.
            Point point = control.PointToScreen(new Point(0.0, 0.0));
            return new Rect(point.X, point.Y, control.RenderSize.Width, control.RenderSize.Height);
        }

        #endregion
    }
}
