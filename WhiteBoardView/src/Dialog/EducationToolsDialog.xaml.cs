/*
 * Implements a small floating tool window that launches the magnifier, screen shade, spotlight and
 * fade-marker tools of its owner MainWindow, and drives its buttons from the application's own
 * pen/touch monitor. OnLoaded registers the window with that monitor and records the show time.
 * OnClosing unregisters it unless the close comes within one second of loading. Raw pen events
 * arrive through the IPenTouchEventListener methods, which hit-test every entry of _buttons and
 * keep each button's pressed and hover pen ids. The click handlers then turn a press into a
 * view-model command. A static flag and a static display position are shared by every instance of
 * the dialog.
 */
namespace WhiteBoard.View.Dialog
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Interop;
    using System.Windows.Media;
    using WhiteBoard.Model.DrawingObject;
    using WhiteBoard.Model.Service;
    using WhiteBoard.Model.Service.Input;
    using WhiteBoard.Model.Settings;
    using WhiteBoard.Model.Utility;
    using WhiteBoard.View.Dialog;
    using WpfApplicationFramework;
    using WpfApplicationFramework.Helper;
    using WpfApplicationFramework.Service;
    using WpfApplicationFramework.View;
    using WpfApplicationFramework.View.Helper;
    using VisualTreeHelper = System.Windows.Media.VisualTreeHelper;
    using MessageBox = WhiteBoard.View.MessageBox;
    using WpfApplicationFramework.View.Utility;

    /// <summary>
    /// EducationToolsDialog.xaml の相互作用ロジック
    /// </summary>
    internal partial class EducationToolsDialog : ViewWindowBase, IPenTouchEventListener
    {
        public const int MIN_CAPTURE_WIDTH = 8;
        public const int MIN_CAPTURE_HEIGHT = 8;

        /// <summary>
        /// Buttons hit-tested by the touch handlers and cleared by ClearButtonHilight and
        /// LocationChanged; the constructor fills it in a fixed order.
        /// </summary>
        private readonly List<ButtonBase> _buttons;

        /// <summary>
        /// Shared by all instances: OnLoaded sets it, and OnUnloaded or the next constructor call
        /// clears it.
        /// </summary>
        private static bool _isExecuted;
        /// <summary>
        /// Tick count taken in OnLoaded, read by OnClosing to refuse a close within the first 1000
        /// ms.
        /// </summary>
        private int _showTime;
        /// <summary>
        /// Set by every touch-down and consumed by the next touch-up, so the Windows 7 reactivation
        /// in OnTouchUp runs once per press.
        /// </summary>
        private bool _touchUpDeavtivate;
        /// <summary>
        /// Counter behind SetEnabled; starts at 1 to match an enabled window.
        /// </summary>
        private int _enabledRefCount = 1;

        /// <summary>
        /// 初期化
        /// </summary>
        public EducationToolsDialog(MainWindow window)
        {
            // When the flag is still set from a loaded dialog, the constructor clears it and
            // returns before InitializeComponent, Owner and the button list are set, so that
            // instance gets no content and _buttons stays null.
            if (_isExecuted)
            {
                _isExecuted = false;
                return;
            }
            Owner = window;

            this.InitializeComponent();

            // ボタン格納
            this._buttons = new List<ButtonBase>(new ButtonBase[] { this.MagnifierButton, this.ScreenShadeButton, this.SpotLightButton, this.FadePenButton, this.FadePenButtonHL });

            this.AutoMovableBounds = true;

            // A tool whose dialog is already open on the owner starts with its button disabled, so
            // it cannot be launched a second time from here.
            if (window.MagnifierDialog != null)
            {
                this.MagnifierButton.IsEnabled = false;
            }
            if (window.ScreenShadeDialog != null)
            {
                this.ScreenShadeButton.IsEnabled = false;
            }
            if (window.SpotLightDialog != null)
            {
                this.SpotLightButton.IsEnabled = false;
            }
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            // WndProc 登録
            HookWndProc(true);
        }

        protected override void OnLoaded(object sender, RoutedEventArgs e)
        {
            base.OnLoaded(sender, e);

            // システムメニュー削除
            IntPtr hsys = PInvokeUtil.GetSystemMenu(Win32Window.GetWindowHandle(this), false);
            PInvokeUtil.DeleteMenu(hsys, 0xF020, PInvokeUtil.MF_BYCOMMAND);         // 最小化
            PInvokeUtil.DeleteMenu(hsys, PInvokeUtil.SC_MAXIMIZE, PInvokeUtil.MF_BYCOMMAND);         // 最大化
            PInvokeUtil.DeleteMenu(hsys, PInvokeUtil.SC_RESTORE, PInvokeUtil.MF_BYCOMMAND);
            PInvokeUtil.DeleteMenu(hsys, PInvokeUtil.SC_SIZE, PInvokeUtil.MF_BYCOMMAND);         // サイズ変更

            // touchポップアップON/OFF用にsetwindowsはしないが利用する
            this.EnableToggleTouchEffect(false);

            // CompositionTargetのレンダリングエラーを抑制する
            try
            {
                // With desktop composition off, the window renders in software; any exception from
                // the query is swallowed and the render mode stays as it was.
                if (!PInvokeUtil.DwmIsCompositionEnabled())
                {
                    this.RenderMode = System.Windows.Interop.RenderMode.SoftwareOnly;
                }
            }
            catch (Exception)
            {
            }

            IPenTouchMonitor monitor = ServiceProvider.Default.GetService<IPenTouchMonitor>("WhiteBoard.Model.Service.PenTouchMonitor");
            if (monitor != null)
            {
                // Registration lets the pen/touch monitor deliver events to the
                // IPenTouchEventListener methods below; OnClosing undoes it.
                monitor.RegsterTouchWindow(new Win32Window(this), false);
            }
            // GetTickCount is cast to int and compared in OnClosing by plain subtraction.
            this._showTime = (int)PInvokeUtil.GetTickCount();
            _isExecuted = true;

            // 教材提示ツールがフォーカスを奪って描画ツールボタンの選択が外れるのを防ぐ
            if (Environment.OSVersion.IsWindows7())
            {
                MainWindow mw = this.Owner as MainWindow;
                if (mw != null)
                {
                    // BeginInvoke defers the call until the dispatcher is free, so the drawing
                    // form is reactivated after this window has finished loading and taken focus.
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        mw.ActivateDrawingForm(false);
                    }));
                }
            }
        }

        protected override void OnUnloaded(object sender, RoutedEventArgs e)
        {
            try
            {
                MainWindow mw = this.Owner as MainWindow;
                if (mw != null)
                {
                    // The owner is told to drop its reference; the finally block still resets
                    // Topmost and the shared flag if that call throws, so a later constructor is
                    // not blocked.
                    mw.CloseEducationToolsDialog();
                }
            }
            finally
            {
                this.Topmost = false;
                _isExecuted = false;
            }
        }

        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);
            MainWindow mw = this.Owner as MainWindow;
            if (mw != null)
            {
                // While the owner's text box is visible, activation is handed straight back to the
                // owner so text input keeps focus.
                if (mw._textBox.IsVisible)
                {
                    mw.Activate();
                }
            }
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            // Example: loaded at tick 5000 and closed at 5600 gives 600 < 1000, so the close is
            // cancelled and the window stays registered with the monitor.
            if (((int)PInvokeUtil.GetTickCount()) - this._showTime < 1000)
            {
                e.Cancel = true;
            }

            IPenTouchMonitor monitor = ServiceProvider.Default.GetService<IPenTouchMonitor>("WhiteBoard.Model.Service.PenTouchMonitor");
            // Unregistering only on a close that will go ahead keeps the registration alive for a
            // window that stays open.
            if (monitor != null && !e.Cancel)
            {
                monitor.UnregsterTouchWindow(new Win32Window(this));
            }
            base.OnClosing(e);
        }

        /// <summary>
        /// OnCloedイベント
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
        }

        protected override IntPtr WndProc(System.IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // メニュー呼び出しを禁止する
            if (msg == 0x0104)
            {// WM_SYSKEYDOWN
                // Every WM_SYSKEYDOWN returns zero without reaching the base WndProc; handled is
                // set only for F4.
                if (wParam.ToInt32() == 0x73)
                {// F4
                    handled = true;
                }
                return IntPtr.Zero;
            }
            else if (msg == 0x0112)
            {// WM_SYSCOMMAND
                // The low four bits of a WM_SYSCOMMAND wParam are masked off before the command is
                // compared.
                if ((wParam.ToInt32() & 0xFFF0) == 0xF100)
                {
                    handled = true;
                }
            }
            else if (msg == 0xA1)
            {// WM_NCLBUTTONDOWN
                // A left press on the part with this hit-test code is swallowed so it cannot open
                // the system menu.
                if (wParam.ToInt32() == 3)
                {// for system menu
                    handled = true;
                }
            }
            else if (msg == 0xA4 || msg == 0xA7)
            {// WM_NCRBUTTONDOWN, WM_NCMBUTTONDOWN
                // Right and middle presses on the non-client area are always marked handled.
                handled = true;
            }
            // All other messages, including those marked handled above, still pass through the
            // base WndProc.
            return base.WndProc(hWnd, msg, wParam, lParam, ref handled);
        }

        #region IPenTouchEventListener メンバ
        bool IPenTouchEventListener.TouchDown(object sender, PenTouchEventArgs e)
        {
            // Each listener method forwards to the private handler with a null PenInfo; any
            // exception is swallowed and reported as false.
            try
            {
                return this.OnTouchDown(null, e);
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
                return this.OnTouchUp(null, e);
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
                return this.OnTouchMove(null, e);
            }
            catch (Exception)
            {
                return false;
            }
        }
        #endregion

        #region 表示位置



        /// <summary>
        /// Preferred position in physical pixels; SizeChanged divides it by the DPI scale before
        /// use, and null leaves the window where WPF placed it.
        /// </summary>
        public static Point? DisplayPosition { get; set; }

        /// <summary>
        /// サイズ変更
        /// </summary>
        private void EducationToolsDialog_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Position is recomputed on every size change, so ActualWidth and ActualHeight in the
            // clamp below are the new size.
            EducationToolsDialog w = sender as EducationToolsDialog;
            if (w == null)
            {
                return;
            }

            if (EducationToolsDialog.DisplayPosition != null)
            {
                // The primary screen bounds and the stored point are both converted from physical
                // pixels to device-independent units so they match Left and Top.
                System.Drawing.Rectangle rect = System.Windows.Forms.Screen.PrimaryScreen.Bounds;
                Point point = EducationToolsDialog.DisplayPosition.Value;
                int border = 20;

                double dpiScaleX, dpiScaleY;
                DPIUtil.GetDPIScale(out dpiScaleX, out dpiScaleY);
                point.X /= dpiScaleX;
                point.Y /= dpiScaleY;
                rect.X = (int)(rect.X / dpiScaleX);
                rect.Y = (int)(rect.Y / dpiScaleY);
                rect.Width = (int)(rect.Width / dpiScaleX);
                rect.Height = (int)(rect.Height / dpiScaleY);

                // 現在表示されているメニューと重ならないようにする
                MainWindow mw = w.Owner as MainWindow;
                if (mw != null)
                {
                    // A visible left menu moves the left edge to that menu's width and narrows the
                    // area; a visible right menu only narrows it.
                    if (mw._menuL.IsVisible)
                    {
                        Rect r = VisualTreeHelper.GetDescendantBounds(mw._menuL);
                        r = mw._menuL.TransformToAncestor(mw).TransformBounds(r);
                        rect.X = (int)r.Width;
                        rect.Width -= (int)r.Width;
                    }
                    if (mw._menuR.IsVisible)
                    {
                        Rect r = VisualTreeHelper.GetDescendantBounds(mw._menuR);
                        r = mw._menuR.TransformToAncestor(mw).TransformBounds(r);
                        rect.Width -= (int)r.Width;
                    }
                    if (mw._menuDesktop.IsVisible)
                    {
                        Rect r = VisualTreeHelper.GetDescendantBounds(mw._menuDesktop);
                        r = mw._menuDesktop.TransformToAncestor(mw).TransformBounds(r);
                        // A desktop menu on the left moves the left edge to its width plus 20; on
                        // the right it only narrows the area. The left edge is set, not added to,
                        // so a later menu replaces an earlier one's offset.
                        if (mw._menuDesktop.MenuPosition == DrawingMenuPosition.Left)
                        {
                            rect.X = (int)r.Width + 20;
                            rect.Width -= (int)r.Width;
                        }
                        else
                        {
                            rect.Width -= (int)r.Width;
                        }
                    }
                }
        
                // Example: scale 1.5, screen 2880x1620 becomes 1920x1080 and the point (1800, 900)
                // becomes (1200, 600); with an 80-wide left menu, X=80 and Right=1920, so a
                // 300-wide window gets Left = min(max(1200, 80), 1920 - 20 - 300) = 1200. The
                // lower bound is applied first, so a window too wide for the area ends at the
                // upper limit.
                w.Left = Math.Min(Math.Max(point.X, rect.X), rect.Right - border - w.ActualWidth);
                w.Top = Math.Min(Math.Max(point.Y, rect.Y), rect.Bottom - border - w.ActualHeight);
            }
        }
        #endregion

        #region 各種メソッド

        // 拡大鏡ON/OFF変更
        private void MagnifierButton_Click(object sender, RoutedEventArgs e)
        {
            // A press that recorded no pen id is ignored, so only pointer presses seen by the
            // touch handlers launch the tool.
            if (this.MagnifierButton.PushPenId.Type == PenIDType.None)
            {
                return;// ポインタ以外
            }
            MainWindow window = this.Owner as MainWindow;
            MainWindowViewModel viewModel = window.DataContext as MainWindowViewModel;

            if (window.MagnifierDialog != null && window.MagnifierDialog.IsExecuting)
            {
                return;// 連続起動
            }
            this.ClearButtonHilight();
            window.ClearMouseOver();

            // Default magnifier region is 400x300 at (100,100); with a recorded press at (250,
            // 600) it becomes (250, 640, 400, 300), 40 below the press.
            Rect region = new Rect(100, 100, 400, 300);
            if (this.MagnifierButton.PushPosition != null)
            {
                region.Location = this.MagnifierButton.PushPosition.Value;
                region.Y += 40;
            }
            CommandParameterCollection args = new CommandParameterCollection();
            args.Add(region);
            viewModel.MagnifierCommand.Execute(args);
        }

        private void Magnifier_DesktopRegionSelected(object sender, DesktopRegionSelectedEventArgs e)
        {
            MainWindow window = this.Owner as MainWindow;
            MainWindowViewModel viewModel = window.DataContext as MainWindowViewModel;

            // The handler detaches itself and ends region selection first, so it runs once per
            // selection.
            window.RegionSelectCanvas.RegionSelected -= this.Magnifier_DesktopRegionSelected;
            window.RegionSelectCanvas.SelectionMode = DesktopSelectionMode.None;

            ICommand cmd = viewModel.MagnifierCommand;
            CommandParameterCollection args = new CommandParameterCollection { e.Bounds };
            CommandParameterCollection paramters = new CommandParameterCollection { e.Bounds };
            // When CanExecute refuses, the method returns at this point and the visibility and
            // input flags below stay as they were.
            if (!cmd.CanExecute(paramters))
            {
                return;
            }
            cmd.Execute(args);

            // Restores the state a region selection puts in place: dialog visible, thumbnails
            // enabled and pen/touch and shortcuts accepted again.
            this.Visibility = System.Windows.Visibility.Visible;
            viewModel.PageThumbnailListViewModel.IsEnabled = true;
            viewModel.IgnorePenTouch = false;
            viewModel.IgnoreKeyboardShortCut = false;
            window.RemoteCursorForm.IsNoDrawingCursor = false;
            this.Activate();
        }

        private void ScreenShadeButton_Click(object sender, RoutedEventArgs e)
        {
            if (this.ScreenShadeButton.PushPenId.Type == PenIDType.None)
            {
                return;// ポインタ以外
            }
            MainWindow window = this.Owner as MainWindow;
            MainWindowViewModel viewModel = window.DataContext as MainWindowViewModel;

            // A screen shade already open makes the click a no-op.
            if (window.ScreenShadeDialog != null)
            {
                return;
            }

            // エラーメッセージの表示位置をタッチ位置に合わせる
            MessageBox.DisplayPosition = System.Windows.Forms.Cursor.Position.ToWindowsPoint();

            this.ClearButtonHilight();
            window.ClearMouseOver();
            // Screen shade and spotlight close each other before opening, so at most one of them
            // is shown by these two buttons.
            window.CloseSpotLightDialog();

            // The command is executed without a CanExecute check and with a null parameter.
            viewModel.ScreenShadeCommand.Execute(null);

            return;
        }

        private void SpotLightButton_Click(object sender, RoutedEventArgs e)
        {
            if (this.SpotLightButton.PushPenId.Type == PenIDType.None)
            {
                return;// ポインタ以外
            }
            MainWindow window = this.Owner as MainWindow;
            MainWindowViewModel viewModel = window.DataContext as MainWindowViewModel;

            if (window.SpotLightDialog != null)
            {
                return;// 連続起動
            }
            // A region selection already in progress, for any tool, blocks the spotlight.
            if (window.RegionSelectCanvas.SelectionMode != DesktopSelectionMode.None)
            {
                return;// 他の動作中
            }

            // エラーメッセージの表示位置をタッチ位置に合わせる
            MessageBox.DisplayPosition = System.Windows.Forms.Cursor.Position.ToWindowsPoint();

            this.ClearButtonHilight();
            // While the user drags the spotlight region, pen/touch input, keyboard shortcuts and
            // the thumbnail list are disabled, and this dialog is hidden so it is not part of the
            // selection.
            viewModel.IgnorePenTouch = true;
            viewModel.IgnoreKeyboardShortCut = true;
            window.ClearMouseOver();
            viewModel.PageThumbnailListViewModel.IsEnabled = false;

            this.Visibility = System.Windows.Visibility.Hidden;
            window.ClearMouseOver();
            window.CloseScreenShadeDialog();
            // The handler is subscribed before SelectionMode is switched on, so the first
            // RegionSelected of this selection reaches it.
            window.RegionSelectCanvas.RegionSelected += this.SpotLight_DesktopRegionSelected;
            // The pen that pressed the button drives the selection, and IsEllipseRegion makes it
            // an ellipse.
            window.RegionSelectCanvas.PenID = this.SpotLightButton.PushPenId;
            window.RegionSelectCanvas.IsEllipseRegion = true;
            window.RegionSelectCanvas.SelectionMode = DesktopSelectionMode.Region;
        }

        private void SpotLight_DesktopRegionSelected(object sender, DesktopRegionSelectedEventArgs e)
        {
            MainWindow window = this.Owner as MainWindow;
            MainWindowViewModel viewModel = window.DataContext as MainWindowViewModel;

            // Unsubscribing and clearing the ellipse flag happen before anything can fail, so a
            // later region selection is plain and does not call back here.
            window.RegionSelectCanvas.RegionSelected -= this.SpotLight_DesktopRegionSelected;

            window.RegionSelectCanvas.IsEllipseRegion = false;

            try
            {
                // On cancel, on a refused CanExecute and on any exception, control still passes
                // through the finally block.
                if (e.IsCanceled)
                {
                    return;
                }
                else
                {
                    ICommand cmd = viewModel.SpotLightCommand;
                    CommandParameterCollection args = new CommandParameterCollection { e.Bounds };
                    CommandParameterCollection paramters = new CommandParameterCollection { e.Bounds };
                    if (!cmd.CanExecute(paramters))
                    {
                        return;
                    }
                    cmd.Execute(args);
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                // Undoes everything SpotLightButton_Click set up, whatever the outcome of the
                // selection.
                this.Visibility = System.Windows.Visibility.Visible;
                viewModel.PageThumbnailListViewModel.IsEnabled = true;
                viewModel.IgnorePenTouch = false;
                viewModel.IgnoreKeyboardShortCut = false;
                window.RemoteCursorForm.IsNoDrawingCursor = false;
                this.Activate();
            }
        }

        //フェイドペンボタン：タッチダウン
        private void FadePenButton_Click(object sender, RoutedEventArgs e)
        {
            // Both fade buttons share this handler, and the sender decides the marker type.
            ButtonBase button = sender as ButtonBase;
            if (button == null)
            {
                return;
            }

            if (button.PushPenId.Type == PenIDType.None)
            {
                return;// ポインタ以外
            }

            MainWindow window = this.Owner as MainWindow;
            MainWindowViewModel viewModel = window.DataContext as MainWindowViewModel;

            // エラーメッセージの表示位置をタッチ位置に合わせる
            MessageBox.DisplayPosition = System.Windows.Forms.Cursor.Position.ToWindowsPoint();

            this.ClearButtonHilight();
            window.ClearMouseOver();

            ICommand cmd = viewModel.DrawingToolChangeCommand;
            // The pen's current settings come from the pen that pressed the button.
            PenInfo penInfo = viewModel.Pens.GetPen(button.PushPenId);
            DrawingTool tool = penInfo.Tool;
            ShapeType shapeType = ShapeType.None;
            bool isFixedAspectRatio = false;
            bool isManual = false;

            if (tool != DrawingTool.Marker && tool != DrawingTool.HLMarker)
            {
                tool = DrawingTool.Marker;
            }
            // The final tool depends only on which button was pressed: FadePenButtonHL gives
            // HLMarker and the other button gives Marker.
            if (button == this.FadePenButtonHL)
            {
                tool = DrawingTool.HLMarker;
            }
            else
            {
                tool = DrawingTool.Marker;
            }

            //ツールがマーカに変わること、図形描画をお知らせする
            DrawingAttribute attr = penInfo.DrawingAttribute;
            // The pen's current shape attribute carries over to the marker, with the aspect lock
            // for the shapes that have one. Example: a pen with a fixed-ratio rectangle gives the
            // args (penId, None, Marker, Rectangle, true, false).
            if (attr != null)
            {
                switch (attr.Type)
                {
                    case DrawingAttributeType.Line:
                        shapeType = ShapeType.Line;
                        break;
                    case DrawingAttributeType.Ellipse:
                        shapeType = ShapeType.Ellipse;
                        isFixedAspectRatio = ((EllipseDrawingAttribute)attr).IsFixedAspectRatio;
                        break;
                    case DrawingAttributeType.Rectangle:
                        shapeType = ShapeType.Rectangle;
                        isFixedAspectRatio = ((RectangleDrawingAttribute)attr).IsFixedAspectRatio;
                        break;
                    case DrawingAttributeType.Triangle:
                        shapeType = ShapeType.Triangle;
                        isFixedAspectRatio = ((TriangleDrawingAttribute)attr).IsFixedAspectRatio;
                        break;
                    default:
                        break;
                }
            }

            // The argument order is the one DrawingToolChangeCommand reads: pen id, menu position,
            // tool, shape, fixed aspect ratio, manual flag.
            CommandParameterCollection args = new CommandParameterCollection { button.PushPenId, DrawingMenuPosition.None, tool, shapeType, isFixedAspectRatio, isManual };
            if (!cmd.CanExecute(args))
            {
                return;
            }
            cmd.Execute(args);
            // The fade flag is set on the pen's attribute only after the tool change has run.
            penInfo.DrawingAttribute.IsFade = true;
        }

        private void EducationToolsDialog_Activated(object sender, EventArgs e)
        {
            MainWindow window = this.Owner as MainWindow;
            if (window != null)
            {
                // 教材提示ツールがフォーカスを奪って描画ツールボタンの選択が外れるのを防ぐ
                if (Environment.OSVersion.IsWindows7())
                {
                    // On Windows 7 the drawing form is reactivated only while a left or right
                    // sub-menu panel is open; the sub-menu is closed whenever this dialog
                    // activates.
                    if (window._menuL.SubMenuPanel != null || window._menuR.SubMenuPanel != null)
                    {
                        window.ActivateDrawingForm(true);
                    }
                }
                window.CloseSubMenu();
            }
        }

        private void EducationToolsDialog_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The Close item of the system menu is grayed or enabled to follow IsEnabled, so the
            // window cannot be closed from there while disabled.
            IntPtr hsys = PInvokeUtil.GetSystemMenu(Win32Window.GetWindowHandle(this), false);
            uint flags = (bool)e.NewValue ? PInvokeUtil.MF_ENABLED : PInvokeUtil.MF_GRAYED;
            PInvokeUtil.EnableMenuItem(hsys, PInvokeUtil.SC_CLOSE, flags);
        }

        private void EducationToolsDialog_LocationChanged(object sender, EventArgs e)
        {
            // Moving the window invalidates button hover state and tooltips, so both are cleared
            // on every button.
            foreach (ButtonBase button in this._buttons)
            {
                button.ClearHilight();
                button.CloseToolTip();
            }
        }
        #endregion

        #region IsEnabled

        /// <summary>
        /// Hides the base property so that setting it directly also resets the counter used by
        /// SetEnabled to 1 or 0.
        /// </summary>
        public new bool IsEnabled
        {
            get
            {
                return base.IsEnabled;
            }
            set
            {
                if (value)
                {
                    this._enabledRefCount = 1;
                }
                else
                {
                    this._enabledRefCount = 0;
                }
                base.IsEnabled = value;
            }
        }

        /// <summary>
        /// Counts nested enable/disable calls. Example: starting at 1, false gives 0 and disables;
        /// a second false gives -1; then true compares -1 and stays disabled at 0, and a further
        /// true compares 0 and enables at 1.
        /// </summary>
        public void SetEnabled(bool enabled)
        {
            if (enabled)
            {
                if (this._enabledRefCount++ == 0)
                {
                    base.IsEnabled = true;
                }
            }
            else
            {
                if (--this._enabledRefCount == 0)
                {
                    base.IsEnabled = false;
                }
            }
        }
        #endregion

        /// <summary>
        /// 指定された位置がウィンドウ上かどうか調べる
        /// </summary>
        public bool InRange(Point pos)
        {
            // The window bounds are widened by 6 units on every side, then scaled by DPI so they
            // can be compared with a point in physical pixels. Example: Left 100, Top 50, 200x80
            // at scale 1.25 gives (117.5, 55, 265, 115).
            Rect rect = new Rect()
            {
                X = this.Left - 6,
                Y = this.Top - 6,
                Width = this.ActualWidth + 12,
                Height = this.ActualHeight + 12,
            };
            double dpiScaleX, dpiScaleY;
            DPIUtil.GetDPIScale(out dpiScaleX, out dpiScaleY);
            rect.X *= dpiScaleX;
            rect.Y *= dpiScaleY;
            rect.Width *= dpiScaleX;
            rect.Height *= dpiScaleY;
            if (rect.Contains(pos))
            {
                return true;
            }
            else if (this.IsActive)
            {
                var hwnd = new Win32Window(this);
                IntPtr sysMenu = PInvokeUtil.GetSystemMenu(hwnd.Handle, false);
                int count = PInvokeUtil.GetMenuItemCount(sysMenu);
                Rect union = Rect.Empty;
                for (int i = 0; i < count; i++)
                {
                    PInvokeUtil.RECT scRect;
                    PInvokeUtil.GetMenuItemRect(hwnd.Handle, sysMenu, (uint)i, out scRect);
                    Rect wpfRect = new Rect(scRect.left, scRect.top, scRect.right - scRect.left, scRect.bottom - scRect.top);
                    if (union.IsEmpty)
                    {
                        union = wpfRect;
                    }
                    else
                    {
                        union = Rect.Union(union, wpfRect);
                    }
                }
                if (union.Contains(pos))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The owner and this window are moved off-screen or back by their Top, not by their
        /// Visibility.
        /// </summary>
        private void SetVisibility(Visibility visibility, bool withMainWindow)
        {
            if (withMainWindow)
            {
                MainWindow window = this.Owner as MainWindow;
                if (window != null)
                {
                    this.SetVisibility(window, visibility);

                    if (window.CaptureDialog != null)
                    {
                        window.CaptureDialog.ClearButtonHilight();
                        // Capture and recorder dialogs are shifted 3000 units up or down relative
                        // to where they are, based on whether the requested visibility differs
                        // from this window's current Visibility property, which the Top-based
                        // calls here do not change.
                        if (visibility != this.Visibility)
                        {
                            window.CaptureDialog.Top -= 3000;
                        }
                        else
                        {
                            window.CaptureDialog.Top += 3000;
                        }
                    }
                    if (window.RecorderDialog != null)
                    {
                        window.RecorderDialog.ClearButtonHilight();
                        if (visibility != this.Visibility)
                        {
                            window.RecorderDialog.Top -= 3000;
                        }
                        else
                        {
                            window.RecorderDialog.Top += 3000;
                        }
                    }
                    if (window.MagnifierDialog != null)
                    {
                        window.MagnifierDialog.IsVisible = (visibility == System.Windows.Visibility.Visible);
                    }
                }
            }
            // This window is moved last, after the owner and its tool dialogs.
            this.SetVisibility(this, visibility);

            DispatcherHelper.DoEvents();
        }

        private void SetVisibility(Window window, Visibility visibility)
        {
            if (visibility != System.Windows.Visibility.Visible)
            {
                // The current Top is saved in Tag and the window parked at -3000; a visible
                // request restores the saved value when Tag holds a double and then clamps Top to
                // at least 0.
                window.Tag = window.Top;
                window.Top = -3000;
            }
            else
            {
                if (window.Tag != null && window.Tag is double)
                {
                    window.Top = (double)window.Tag;
                }
                window.Top = Math.Max(window.Top, 0);
            }
        }
        #region タッチDOWNイベント
        /// <summary>
        /// タッチDOWNイベント
        /// </summary>
        /// <param name="penInfo"></param>
        /// <param name="point"></param>
        /// <returns></returns>
        private bool OnTouchDown(PenInfo penInfo, PenTouchEventArgs e)
        {
            // Each enabled button under the point records the pen id and the press position; the
            // click handlers later read these as PushPenId and PushPosition.
            foreach (ButtonBase button in this._buttons)
            {
                Rect rect = button.GetRectOnScreen();
                if (rect.Contains(e.Location.ToWindowsPoint()) && button.IsEnabled)
                {
                    button.AddButtonPressedPenId(e.PenID, e.Location.ToWindowsPoint());
                }
            }
            // Returning false leaves the event to the monitor's other listeners.
            this._touchUpDeavtivate = true;
            return false;
        }
        #endregion

        #region タッチUPイベント
        /// <summary>
        /// タッチUPイベント
        /// </summary>
        /// <param name="penInfo"></param>
        /// <param name="point"></param>
        /// <returns></returns>
        private bool OnTouchUp(PenInfo penInfo, PenTouchEventArgs e)
        {
            foreach (ButtonBase button in this._buttons)
            {
                // Every button drops the pen on release, whether or not the pen is over it; hover
                // is dropped only for touch pens.
                button.RemoveButtonPressedPenId(e.PenID);
                if (e.PenID.Type == PenIDType.Touch)
                {
                    button.RemoveMouseOverPenId(e.PenID);
                }
            }
            if (this._touchUpDeavtivate)
            {
                // 教材提示ツールがフォーカスを奪って描画ツールボタンの選択が外れるのを防ぐ
                if (Environment.OSVersion.IsWindows7())
                {
                    MainWindow mw = this.Owner as MainWindow;
                    if (mw != null)
                    {
                        // Reactivates the owner's drawing form once per press on Windows 7, after
                        // focus has moved to this dialog.
                        mw.ActivateDrawingForm(true);
                    }
                }
                this._touchUpDeavtivate = false;
            }
            return false;
        }
        #endregion

        #region タッチMOVEイベント
        /// <summary>
        /// タッチMOVEイベント
        /// </summary>
        /// <param name="penInfo"></param>
        /// <param name="point"></param>
        /// <returns></returns>
        private bool OnTouchMove(PenInfo penInfo, PenTouchEventArgs e)
        {
            // Hover follows the pen: the pen is added to an enabled button under the point and
            // removed from every other button.
            foreach (ButtonBase button in this._buttons)
            {
                Rect rect = button.GetRectOnScreen();
                if (rect.Contains(e.Location.ToWindowsPoint()) && button.IsEnabled)
                {
                    button.AddMouseOverPenId(e.PenID);
                }
                else
                {
                    button.RemoveMouseOverPenId(e.PenID);
                }
            }
            bool cancel = false;
            MainWindow window = this.Owner as MainWindow;
            if (window != null)
            {
                // The button test above uses the raw location, while the test against the dialog's
                // own bounds divides the point by the DPI scale to match Left and Top.
                Rect thisRect = new Rect(this.Left, this.Top, this.ActualWidth, this.ActualHeight);
                Point point = e.Location.ToWindowsPoint();
                double dpiScaleX, dpiScaleY;
                DPIUtil.GetDPIScale(out dpiScaleX, out dpiScaleY);
                point.X /= dpiScaleX;
                point.Y /= dpiScaleY;
                if (thisRect.Contains(point))
                {
                    // Where the dialog overlaps one of the owner's visible menus or tabs, that
                    // menu's hover for this pen is cleared, and the method returns true only when
                    // at least one menu was cleared.
                    if (window._menuL.IsVisible && window._menuL.InRange(point))
                    {
                        window._menuL.ClearMouseOver(e.PenID);
                        cancel = true;
                    }
                    if (window._menuTabL.IsVisible && window._menuTabL.InRange(point))
                    {
                        window._menuTabL.ClearMouseOver(e.PenID);
                        cancel = true;
                    }
                    if (window._menuR.IsVisible && window._menuR.InRange(point))
                    {
                        window._menuR.ClearMouseOver(e.PenID);
                        cancel = true;
                    }
                    if (window._menuTabR.IsVisible && window._menuTabR.InRange(point))
                    {
                        window._menuTabR.ClearMouseOver(e.PenID);
                        cancel = true;
                    }
                    if (window._menuDesktop.IsVisible && window._menuDesktop.InRange(point))
                    {
                        window._menuDesktop.ClearMouseOver(e.PenID);
                        cancel = true;
                    }
                    if (window._menuTabDesktop.IsVisible && window._menuTabDesktop.InRange(point))
                    {
                        window._menuTabDesktop.ClearMouseOver(e.PenID);
                        cancel = true;
                    }
                }
            }
            return cancel;
        }
        #endregion


        #region フラグ

        /// <summary>
        /// ツールボタンのハイライトを解除する
        /// </summary>
        internal void ClearButtonHilight()
        {
            // Called by each tool button handler before its tool starts, so no button stays
            // highlighted while the tool runs.
            foreach (ButtonBase button in this._buttons)
            {
                button.ClearHilight();
            }
        }

        #endregion
    }
}
