/*
 * A pen- and touch-driven WPF tool window, owned by MainWindow, that starts, pauses, resumes and
 * stops screen recording of the whole primary screen, a chosen top-level window or a dragged
 * region. Pen and touch input arrives through the IPenTouchEventListener methods, which track
 * per-pen pressed and hover state on the seven buttons. Button Click handlers configure the shared
 * Recorder through SetRecorder and then pass control to the view model. Window and region capture
 * hide the dialog, subscribe to the owner's RegionSelectCanvas and continue in a callback that
 * unsubscribes itself. The Recorder exists only between OnLoaded and OnUnloaded, and a WndProc
 * filter plus system-menu edits turn minimizing into parking the window at Top -3000.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using Microsoft.Win32;
using WhiteBoard.Model.Service;
using WhiteBoard.Model.Service.Input;
using WpfApplicationFramework;
using WpfApplicationFramework.Helper;
using WpfApplicationFramework.Service;
using WpfApplicationFramework.View;
using WpfApplicationFramework.View.Helper;
using VisualTreeHelper = System.Windows.Media.VisualTreeHelper;
using WpfApplicationFramework.View.Utility;
using WhiteBoard.View.Resource.String;
using WhiteBoard.View.Utility;
using WhiteBoard.Model.Utility;
using WhiteBoard.Model.Settings;

namespace WhiteBoard.View.Dialog
{
    internal partial class ScreenRecorderDialog : ViewWindowBase ,IPenTouchEventListener
    {
        /// <summary>
        /// Minimum region width and height, in the units of the region selection bounds, that
        /// wnd_DesktopRegionSelected accepts; the error message text is built from these two values
        /// as "8x8".
        /// </summary>
        public const int MIN_RECORDER_WIDTH = 8;
        public const int MIN_RECORDER_HEIGHT = 8;
        /// <summary>
        /// Static, so one flag covers every instance: OnLoaded sets it and OnUnloaded clears it. A
        /// constructor call while it is set only clears it and returns.
        /// </summary>
        static bool _isExecuted = false;
        /// <summary>
        /// Reference count for SetEnabled, where 1 means enabled. Assigning the IsEnabled property
        /// directly resets it to 1 or 0.
        /// </summary>
        private int _enabledRefCount = 1;
        /// <summary>
        /// Created in OnLoaded and handed to the view model, rebuilt by SetRecorder before each
        /// capture, and set to null in OnUnloaded; click handlers dereference it without a null
        /// check.
        /// </summary>
        private Recorder _recorder = null;
        /// <summary>
        /// True only while the settings command runs, so a second press during that call returns at
        /// once.
        /// </summary>
        private bool _openSetting = false;
        /// <summary>
        /// Requested position in the units of the screen bounds; ScreenRecorderDialog_SizeChanged
        /// divides it by the DPI scale and clamps it. While null, resizing does not move the
        /// window.
        /// </summary>
        public static Point? DisplayPosition { get; set; }
        /// <summary>
        /// Top saved by SetVisibility when the window is parked off screen. Non-null means the
        /// window is parked, so a second hide keeps the first saved value.
        /// </summary>
        private double? _orgTop= null;
        /// <summary>
        /// Set by every touch-down and cleared by the next touch-up, which on Windows 7 reactivates
        /// the owner's drawing form.
        /// </summary>
        private bool _touchUpDeavtivate = false;

        /// <summary>
        /// When the static flag is set, the call clears it and returns without setting Owner or
        /// calling InitializeComponent; otherwise it loads the XAML and turns off resizing.
        /// </summary>
        public ScreenRecorderDialog(MainWindow window)
        {
            if (_isExecuted)
            {
                _isExecuted = false;
                return;
            }
            this.Owner = window;
            InitializeComponent();
            this.AutoMovableBounds = true;
            this.ResizeMode = System.Windows.ResizeMode.NoResize;
        }

        /// <summary>
        /// HookWndProc needs the native window handle, which exists only from this point on.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e)
        {  
            base.OnSourceInitialized(e);
            HookWndProc(true);         
        }

        /// <summary>
        /// Runs once the window is shown. It trims the system menu, chooses a render mode,
        /// registers for pen/touch input, creates the Recorder and binds it to the view model.
        /// </summary>
        protected override void OnLoaded(object sender, RoutedEventArgs e)
        {
            base.OnLoaded(sender, e);
            ///////////////////////////////////////////////////////////////////
            //メニューを消す
            IntPtr menu = PInvokeUtil.GetSystemMenu(
                Win32Window.GetWindowHandle(this), false);
            // With NoResize and the WndProc filter, deleting these four commands leaves the
            // window's own menu with no maximize, size, minimize or restore entry; flag 0 is
            // MF_BYCOMMAND, so items are found by command id.
            PInvokeUtil.DeleteMenu(menu, 0xF030/*SC_MAXIMIZE*/, 0);
            PInvokeUtil.DeleteMenu(menu, 0xF000/*SC_SIZE*/, 0);
            PInvokeUtil.DeleteMenu(menu, 0xF020/*SC_MINIMIZE*/, 0);
            PInvokeUtil.DeleteMenu(menu, 0xF120/*SC_RESTORE*/, 0);
            ///////////////////////////////////////////////////////////////////
            EnableToggleTouchEffect(false);
            // With desktop composition off, the window falls back to software rendering. An
            // exception from the check is swallowed and the current render mode is kept.
            try
            {
                if (PInvokeUtil.DwmIsCompositionEnabled() == false)
                {
                    this.RenderMode = System.Windows.Interop.RenderMode.SoftwareOnly;
                }
            }
            catch (Exception)
            {
                // Nop
            }
            //タッチ情報の取得を登録する
            IPenTouchMonitor penTouchMonitor = ServiceProvider.Default.GetService<IPenTouchMonitor>("WhiteBoard.Model.Service.PenTouchMonitor");
            // Registration routes monitor touches to the IPenTouchEventListener members below;
            // OnClosing undoes it. Without the service, touch input never reaches this dialog.
            if (penTouchMonitor != null)
            {
                penTouchMonitor.RegsterTouchWindow(
                    new Win32Window(this), false);
            }
            // Marks a loaded dialog; OnUnloaded clears it in its finally block.
            _isExecuted = true;
            // On Windows 7 only, the owner's drawing form is deactivated after the current
            // dispatcher work finishes; OnTouchUp and ScreenRecorderDialog_Activated turn it back
            // on.
            if (Environment.OSVersion.IsWindows7())
            {
                var mainWindow = this.Owner as MainWindow;
                if (mainWindow != null)
                {
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        mainWindow.ActivateDrawingForm(false);
                    }));
                }
            }
            // A fresh Recorder is made for each load. The location handler is called directly so
            // the view model has a Location before the first move; it gets this window as sender
            // because it casts sender to UIElement.
            _recorder = new Recorder();
            {
                var vm = this.DataContext as ScreenRecorderDialogViewModel;
                if (vm != null)
                {
                    vm.Owner = this;
                    vm.Recorder = _recorder;
                    ScreenRecorderDialog_LocationChanged(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Detaches the view model, has it release the Recorder and tells the owner the dialog is
        /// closing.
        /// </summary>
        protected override void OnUnloaded(object sender, RoutedEventArgs e)
        {
            try
            {
                var vm = this.DataContext as ScreenRecorderDialogViewModel;
                if (vm != null)
                {
                    vm.Owner = null;
                    vm.ReleaseRecorder();
                }
                _recorder = null;
                var mainWindow = this.Owner as MainWindow;
                if (mainWindow != null)
                {
                    mainWindow.CloseRecorderDialog();
                }
            }
            finally
            {
                // In finally, so a failure during teardown still lets a later dialog be
                // constructed normally.
                _isExecuted = false;
            }
        }

        /// <summary>
        /// While the owner's text box is visible, activating this dialog hands activation straight
        /// back to the owner.
        /// </summary>
        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);
            var mainWindow = this.Owner as MainWindow;
            if (mainWindow != null &&
                mainWindow._textBox.IsVisible == true)
            {
                mainWindow.Activate();
            }
        }


        /// <summary>
        /// Window.OnClosing raises the Closing event, so by the time base.OnClosing returns,
        /// e.Cancel holds any handler's decision. The dialog unregisters from touch input only for
        /// a close that will go ahead.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
            IPenTouchMonitor penTouchMonitor = ServiceProvider.Default.GetService<IPenTouchMonitor>("WhiteBoard.Model.Service.PenTouchMonitor");
            if (penTouchMonitor != null && !e.Cancel)
            {
                penTouchMonitor.UnregsterTouchWindow(
                    new Win32Window(this));
            }
        }

        protected override void OnClosed(EventArgs e)
        {            
            base.OnClosed(e);   
        }

        /// <summary>
        /// Filters window messages so the dialog cannot be minimized, closed with Alt+F4 or show
        /// its window menu. Filtered messages are marked handled.
        /// </summary>
        protected override System.IntPtr WndProc(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            //最小化は非表示にする
            if (msg == 0x0112/*WM_SYSCOMMAND*/)
            {
                // The low four bits of a WM_SYSCOMMAND wParam are used by the system, hence the
                // 0xFFF0 mask. Minimize is always swallowed. Only an enabled dialog parks itself
                // off screen, so a disabled one, for example during the close question, stays
                // where it is.
                if ((wParam.ToInt32() & 0xFFF0) == 0xF020/*SC_MINIMIZE*/)
                {
                    if (this.IsEnabled == true)
                    {   //非アクティブでも閉じないように非表示
                        this.SetVisibility(System.Windows.Visibility.Hidden);
                    }
                    handled = true;
                    return System.IntPtr.Zero;
                }
                else if ((wParam.ToInt32() & 0xFFF0) == 0xF100/*SC_KEYMENU*/)
                {
                    // Keyboard activation of the window menu (SC_KEYMENU) is marked handled but
                    // still passed on to the base WndProc.
                    handled = true;
                }                
            }
            //閉じない
            else if (msg == 0x0104/*WM_SYSKEYDOWN*/)
            {
                // Only F4 is marked handled, but every WM_SYSKEYDOWN returns here without reaching
                // the base WndProc.
                if (wParam.ToInt32() == 0x73/*VK_F4*/)
                {
                    handled = true;
                }
                return System.IntPtr.Zero;
            }
            //ウインドウメニューをキャンセル
            else if (msg == 0xA1/*WM_NCLBUTTONDOWN*/)
            {
                // A left click on the system menu icon area is swallowed; other left clicks in the
                // non-client area, such as title-bar drags, pass through.
                if (wParam.ToInt32() == 0x03/*HTSYSMENU*/)
                {
                    handled = true;
                }
            }
            //ウインドウメニューをキャンセル
            else if (msg == 0xA4/*WM_NCRBUTTONDOWN*/ || 
                     msg == 0xA7/*WM_NCMBUTTONDOWN*/)
            {
                // Any right or middle click in the non-client area is swallowed, so the title bar
                // never opens the window menu.
                handled = true;
            }
            return base.WndProc(hWnd, msg, wParam, lParam, ref handled);
        }

#region IPenTouchEventListener Members
        bool WhiteBoard.Model.Service.Input.IPenTouchEventListener.TouchDown(object sender, PenTouchEventArgs e)
        {
            try
            {
                // Each listener method forwards without a PenInfo, since the private handlers
                // never read it. Any exception is swallowed and reported as false (not handled).
                return this.OnTouchDown(null, e); // PenInfo は OnTouchDown で使われていない
            }
            catch (Exception)
            {

            }
            return false;
        }

        bool WhiteBoard.Model.Service.Input.IPenTouchEventListener.TouchUp(object sender, PenTouchEventArgs e)
        {
            try
            {
                return this.OnTouchUp(null, e); // PenInfo は OnTouchUp で使われていない
            }
            catch (Exception)
            {

            }
            return false;
        }

        bool WhiteBoard.Model.Service.Input.IPenTouchEventListener.TouchMove(object sender, PenTouchEventArgs e)
        {
            try
            {
                return this.OnTouchMove(null, e); // PenInfo は OnTouchMove で使われていない
            }
            catch (Exception)
            {

            }
            return false;
        }
#endregion

        /// <summary>
        /// Hit test used from outside the dialog. It checks the dialog rectangle grown by 5 on
        /// every side and scaled by DPIUtil's factors, then, while the dialog is active, the area
        /// covered by its system menu items.
        /// </summary>
        internal bool InRange(Point pos)
        {
            // Example: Left 100, Top 50, size 200x80 gives 95,45 210x90; with a scale of 1.5 on
            // both axes it becomes 142.5,67.5 315x135.
            Rect bounds = new Rect(
                this.Left - 5,
                this.Top - 5,
                this.ActualWidth + 10,
                this.ActualHeight + 10);
            double sx, sy;
            DPIUtil.GetDPIScale(out sx, out sy);
            bounds.X *= sx;
            bounds.Y *= sy;
            bounds.Width *= sx;
            bounds.Height *= sy;
            //--- 録画ダイアログ位置
            if (bounds.Contains(pos) == true)
            {
                return true;
            }
            //--- 録画ダイアログ メニュー位置
            if (this.IsActive == true)
            {
                // The rectangles come from GetMenuItemRect and are used unscaled. They are joined
                // into one bounding box, so points in gaps between items also count. A menu with
                // no items leaves Rect.Empty, which contains no point.
                var window = new Win32Window(this);
                IntPtr menu = PInvokeUtil.GetSystemMenu(window.Handle, false);
                int menuCount = PInvokeUtil.GetMenuItemCount(menu);
                Rect menuBounds = Rect.Empty;
                for (int i = 0; i < menuCount; i++)
                {
                    PInvokeUtil.RECT rc;
                    PInvokeUtil.GetMenuItemRect(window.Handle, menu, (uint)i, out rc);
                    var r = new Rect((double)rc.left, (double)rc.top,
                                     (double)(rc.right - rc.left), (double)(rc.bottom - rc.top));
                    if (menuBounds.IsEmpty == true)
                    {
                        menuBounds = r;
                    }
                    else
                    {
                        menuBounds = Rect.Union(menuBounds, r);
                    }
                }
                if (menuBounds.Contains(pos) == true)
                {
                    return true;
                }
            }
            return false;
        }


        /// <summary>
        /// Confirms closing while the recorder runs. Only a Normal-state window with a running
        /// recorder is asked; anything else closes without a question.
        /// </summary>
        private void ScreenRecorderDialog_Closing(object sender, CancelEventArgs e)
        {
            var window = sender as ScreenRecorderDialog;
            if (window == null) return;
            if (window.WindowState == WindowState.Normal)
            {
                var mainWindow = window.Owner as MainWindow;
                if (mainWindow == null) return;
                var mainWindowViewModel = mainWindow.DataContext as MainWindowViewModel;
                if (mainWindowViewModel == null) return;
                var vm = this.DataContext as ScreenRecorderDialogViewModel;
                if (vm == null) return;
                // IsRecording is read before suspending, because suspending changes it, and only
                // an active recording is resumed after "No".
                if (vm.IsRecorderRun == false) return;
                bool recordingV = vm.IsRecording;
                bool resume = false;
                try
                {
                    // Pen/touch input and shortcuts are ignored and the cursor is shown during the
                    // modal question; the finally block always undoes all three.
                    mainWindowViewModel.IgnorePenTouch = true;
                    mainWindowViewModel.IgnoreKeyboardShortCut = true;
                    MainWindowViewModel.IsShowCursor = true;
                    vm.RecorderSuspend();
                    // The SetEnabled pair is counted, so an earlier SetEnabled(false) from
                    // elsewhere keeps the dialog disabled after the box closes.
                    this.SetEnabled(false);
                    MessageBoxResult result = MessageBox.Show(this.Owner, Message.AskMovieRecordingEnd,
                        null, MessageBoxButton.YesNo, MessageBoxImage.Question);
                    this.SetEnabled(true);
                    // "No" cancels the close. If it was recording, the dispatcher is pumped ten
                    // times with 100 ms sleeps (about one second) before resuming after the
                    // finally block. After "Yes", the recorder is left suspended.
                    if (result != MessageBoxResult.Yes)
                    {
                        e.Cancel = true;
                        if (recordingV == true)
                        {
                            //終了を待つ
                            resume = true;
                            for (int i = 0; i < 10; i++)
                            {
                                DispatcherHelper.DoEvents();
                                System.Threading.Thread.Sleep(100);
                            }
                        }
                        this.Focus();
                    }
                }
                finally
                {
                    mainWindowViewModel.IgnorePenTouch = false;
                    mainWindowViewModel.IgnoreKeyboardShortCut = false;
                    MainWindowViewModel.IsShowCursor = false;
                }
                if (resume == true)
                {
                    vm.RecorderResume();
                }
            }
        }

        /// <summary>
        /// Moves the dialog to DisplayPosition, clamped inside the primary screen minus any visible
        /// side menus, keeping a 20-unit margin on the right and bottom.
        /// </summary>
        private void ScreenRecorderDialog_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            var window = sender as ScreenRecorderDialog;
            if (window == null) return;
            if (ScreenRecorderDialog.DisplayPosition != null)
            {
                var bounds = System.Windows.Forms.Screen.PrimaryScreen.Bounds;
                var pos = ScreenRecorderDialog.DisplayPosition.Value;

                // DisplayPosition and the screen bounds are both divided by the DPI scale; the
                // bounds are truncated to int.
                double dpiX, dpiY;
                DPIUtil.GetDPIScale(out dpiX, out dpiY);
                pos.X /= dpiX;
                pos.Y /= dpiY;

                int r = 20;

                bounds.X = (int)(bounds.X / dpiX);
                bounds.Y = (int)(bounds.Y / dpiY);
                bounds.Width = (int)(bounds.Width / dpiX);
                bounds.Height = (int)(bounds.Height / dpiY);

                var mainWindow = window.Owner as MainWindow;
                if (mainWindow != null)
                {
                    // A visible left menu sets X to the menu's width and takes that width from
                    // Width; a right menu only narrows Width.
                    if (mainWindow._menuL.IsVisible == true)
                    {
                        var rect = VisualTreeHelper.GetDescendantBounds(mainWindow._menuL);
                        rect = mainWindow._menuL.TransformToAncestor(mainWindow).TransformBounds(rect);
                        bounds.X = (int)rect.Width;
                        bounds.Width -= (int)rect.Width;
                    }
                    if (mainWindow._menuR.IsVisible == true)
                    {
                        var rect = VisualTreeHelper.GetDescendantBounds(mainWindow._menuR);
                        rect = mainWindow._menuR.TransformToAncestor(mainWindow).TransformBounds(rect); ;
                        bounds.Width -= (int)rect.Width;
                    }
                    if (mainWindow._menuDesktop.IsVisible == true)
                    {
                        var rect = VisualTreeHelper.GetDescendantBounds(mainWindow._menuDesktop);
                        rect = mainWindow._menuDesktop.TransformToAncestor(mainWindow).TransformBounds(rect); ;
                        // The desktop menu is on one side: on the left it sets X to its width plus
                        // 20, and on either side it narrows Width by its width.
                        if (mainWindow._menuDesktop.MenuPosition == DrawingMenuPosition.Left)
                        {
                            bounds.X = (int)rect.Width + 20;
                            bounds.Width -= (int)rect.Width;
                        }
                        else
                        {
                            bounds.Width -= (int)rect.Width;
                        }
                    }
                }
                // Example at scale 1 with no menus: screen 1920 wide, dialog 300 wide and pos.X
                // 1800 gives Min(Max(1800, 0), 1920 − 20 − 300) = 1600. When the dialog is wider
                // than the space, the Min wins and Left ends up below bounds.X.
                window.Left = Math.Min(Math.Max(pos.X, bounds.X), bounds.Right - r - window.ActualWidth);
                window.Top = Math.Min(Math.Max(pos.Y, bounds.Y), bounds.Bottom - r - window.ActualHeight);
            }
        }

        private void ScreenRecorderDialog_StateChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Keeps the system-menu Close item in step with IsEnabled: grayed while disabled, enabled
        /// otherwise.
        /// </summary>
        private void ScreenRecorderDialog_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            IntPtr hWnd = Win32Window.GetWindowHandle(this);
            IntPtr menu = PInvokeUtil.GetSystemMenu(hWnd, false);
            uint uEnable = (bool)e.NewValue ? PInvokeConstantValues.MF_ENABLED : PInvokeConstantValues.MF_GRAYED;
            PInvokeUtil.EnableMenuItem(menu, PInvokeConstantValues.SC_CLOSE, uEnable);
        }

        /// <summary>
        /// Records which enabled buttons a pen or touch went down on. e.Location is compared with
        /// each button's on-screen rectangle, and every enabled button containing it records the
        /// pen id, so overlapping buttons would all record it.
        /// </summary>
        private bool OnTouchDown(PenInfo penInfo, PenTouchEventArgs e)
        {
            {
                Point pos = new Point(e.Location.X, e.Location.Y);
                //ボタン
                var rect = ScreenRecorderButton.GetRectOnScreen();
                if (rect.Contains(pos) == true && ScreenRecorderButton.IsEnabled)
                {
                    ScreenRecorderButton.AddButtonPressedPenId(e.PenID);
                }
                rect = WindowRecorderButton.GetRectOnScreen();
                if (rect.Contains(pos) == true && WindowRecorderButton.IsEnabled)
                {
                    WindowRecorderButton.AddButtonPressedPenId(e.PenID);
                }
                rect = RegionRecorderButton.GetRectOnScreen();
                if (rect.Contains(pos) == true && RegionRecorderButton.IsEnabled)
                {
                    RegionRecorderButton.AddButtonPressedPenId(e.PenID);
                }
                rect = RunRecorderButton.GetRectOnScreen();
                if (rect.Contains(pos) == true && RunRecorderButton.IsEnabled)
                {
                    RunRecorderButton.AddButtonPressedPenId(e.PenID);
                }
                rect = PauseRecorderButton.GetRectOnScreen();
                if (rect.Contains(pos) == true && PauseRecorderButton.IsEnabled)
                {
                    PauseRecorderButton.AddButtonPressedPenId(e.PenID);
                }
                rect = StopRecorderButton.GetRectOnScreen();
                if (rect.Contains(pos) == true && StopRecorderButton.IsEnabled)
                {
                    StopRecorderButton.AddButtonPressedPenId(e.PenID);
                }
                rect = SettingOpenButton.GetRectOnScreen();
                if (rect.Contains(pos) == true && SettingOpenButton.IsEnabled)
                {
                    SettingOpenButton.AddButtonPressedPenId(e.PenID);
                }
                // Set on every touch-down, even one that hits no button, so the next touch-up
                // always runs the Windows 7 reactivation.
                _touchUpDeavtivate = true;
            }
            // Returns false, so the touch-down is not treated as handled here.
            return false;
        }

        /// <summary>
        /// Touch-up clears this pen's pressed state on all seven buttons wherever it lifted.
        /// </summary>
        private bool OnTouchUp(PenInfo penInfo, PenTouchEventArgs e)
        {
            List<ButtonBase> buttons = new List<ButtonBase>();
            buttons.Add(ScreenRecorderButton);
            buttons.Add(WindowRecorderButton);
            buttons.Add(RegionRecorderButton);
            buttons.Add(RunRecorderButton);
            buttons.Add(PauseRecorderButton);
            buttons.Add(StopRecorderButton);
            buttons.Add(SettingOpenButton); 

            foreach (var item in buttons)
            {
                item.RemoveButtonPressedPenId(e.PenID);
                // Only touch ids also lose hover here; pen and mouse ids keep it until OnTouchMove
                // moves them off a button.
                if (e.PenID.Type == PenIDType.Touch)
                {
                    item.RemoveMouseOverPenId(e.PenID);
                }
            }
            {
                Point pos = new Point(e.Location.X, e.Location.Y);
                // Completes the OnTouchDown pairing: on Windows 7 the owner's drawing form is
                // reactivated once per down/up cycle.
                if (this._touchUpDeavtivate == true)
                {
                    if (Environment.OSVersion.IsWindows7())
                    {
                        var mainWindow = this.Owner as MainWindow;
                        if (mainWindow != null)
                        {
                            mainWindow.ActivateDrawingForm(true);
                        }
                    }
                    this._touchUpDeavtivate = false;
                }
            }
            return false;
        }

        /// <summary>
        /// Updates hover per pen, then reports whether the point inside the dialog also lies over
        /// one of the owner's menus or tabs.
        /// </summary>
        private bool OnTouchMove(PenInfo penInfo, PenTouchEventArgs e)
        {
            bool rtn = false;
            //-------------------------------------
            Point pos = e.Location.ToWindowsPoint();
            //ボタン
            var rect = ScreenRecorderButton.GetRectOnScreen();
            // Hover is added only for an enabled button under the point and removed in every other
            // case, so disabling a button drops hover on the next move.
            if (rect.Contains(pos) == true && ScreenRecorderButton.IsEnabled)
            {
                ScreenRecorderButton.AddMouseOverPenId(e.PenID);
            }
            else
            {
                ScreenRecorderButton.RemoveMouseOverPenId(e.PenID);
            }
            rect = WindowRecorderButton.GetRectOnScreen();
            if (rect.Contains(pos) == true && WindowRecorderButton.IsEnabled)
            {
                WindowRecorderButton.AddMouseOverPenId(e.PenID);
            }
            else
            {
                WindowRecorderButton.RemoveMouseOverPenId(e.PenID);
            }
            rect = RegionRecorderButton.GetRectOnScreen();
            if (rect.Contains(pos) == true && RegionRecorderButton.IsEnabled)
            {
                RegionRecorderButton.AddMouseOverPenId(e.PenID);
            }
            else
            {
                RegionRecorderButton.RemoveMouseOverPenId(e.PenID);
            }
            rect = RunRecorderButton.GetRectOnScreen();
            if (rect.Contains(pos) && RunRecorderButton.IsEnabled)
            {
                RunRecorderButton.AddMouseOverPenId(e.PenID);
            }
            else
            {
                RunRecorderButton.RemoveMouseOverPenId(e.PenID);
            }
            rect = PauseRecorderButton.GetRectOnScreen();
            if (rect.Contains(pos) && PauseRecorderButton.IsEnabled)
            {
                PauseRecorderButton.AddMouseOverPenId(e.PenID);
            }
            else
            {
                PauseRecorderButton.RemoveMouseOverPenId(e.PenID);
            }
            rect = StopRecorderButton.GetRectOnScreen();
            if (rect.Contains(pos) && StopRecorderButton.IsEnabled)
            {
                StopRecorderButton.AddMouseOverPenId(e.PenID);
            }
            else
            {
                StopRecorderButton.RemoveMouseOverPenId(e.PenID);
            }
            rect = SettingOpenButton.GetRectOnScreen();
            if (rect.Contains(pos) && SettingOpenButton.IsEnabled)
            {
                SettingOpenButton.AddMouseOverPenId(e.PenID);
            }
            else
            {
                SettingOpenButton.RemoveMouseOverPenId(e.PenID);
            }
            var window = this.Owner as MainWindow;
            if (window != null)
            {
                // The button tests above use e.Location as is, while this test divides it by the
                // DPI scale to compare it with Left/Top in WPF units.
                var bounds = new Rect(this.Left, this.Top, this.ActualWidth, this.ActualHeight);
                var windowsPos = e.Location.ToWindowsPoint();
                double sx, sy;
                DPIUtil.GetDPIScale(out sx, out sy);
                windowsPos.X /= sx;
                windowsPos.Y /= sy;
                // For a point inside the dialog, each visible owner menu or tab whose InRange
                // contains it clears this pen's hover, and the method returns true. Outside the
                // dialog it returns false.
                if (bounds.Contains(windowsPos) == true)
                {
                    if (window._menuL.IsVisible == true)
                    {
                        if (window._menuL.InRange(windowsPos) == true)
                        {
                            window._menuL.ClearMouseOver(e.PenID);
                            rtn = true;
                        }
                    }
                    if (window._menuTabL.IsVisible == true)
                    {
                        if (window._menuTabL.InRange(windowsPos) == true)
                        {
                            window._menuTabL.ClearMouseOver(e.PenID);
                            rtn = true;
                        }
                    }
                    if (window._menuR.IsVisible == true)
                    {
                        if (window._menuR.InRange(windowsPos) == true)
                        {
                            window._menuR.ClearMouseOver(e.PenID);
                            rtn = true;
                        }
                    }
                    if (window._menuTabR.IsVisible == true)
                    {
                        if (window._menuTabR.InRange(windowsPos) == true)
                        {
                            window._menuTabR.ClearMouseOver(e.PenID);
                            rtn = true;
                        }
                    }
                    if (window._menuDesktop.IsVisible == true)
                    {
                        if (window._menuDesktop.InRange(windowsPos) == true)
                        {
                            window._menuDesktop.ClearMouseOver(e.PenID);
                            rtn = true;
                        }
                    }
                    if (window._menuTabDesktop.IsVisible == true)
                    {
                        if (window._menuTabDesktop.InRange(windowsPos) == true)
                        {
                            window._menuTabDesktop.ClearMouseOver(e.PenID);
                            rtn = true;
                        }
                    }
                }
            }            
            return rtn;
        }

        /// <summary>
        /// Clears the highlight on all seven buttons; called after full-screen recording starts.
        /// </summary>
        internal void ClearButtonHilight()
        {
            ScreenRecorderButton.ClearHilight();
            WindowRecorderButton.ClearHilight();
            RegionRecorderButton.ClearHilight();
            RunRecorderButton.ClearHilight();
            PauseRecorderButton.ClearHilight();
            StopRecorderButton.ClearHilight();
            SettingOpenButton.ClearHilight();
        }

        private void ScreenRecorderButton_Click(object sender, RoutedEventArgs e)
        {
            // A press whose pen id type is Mouse is ignored, so only pen and touch presses start
            // recording; the other capture buttons check the same.
            if (ScreenRecorderButton.PushPenId.Type == PenIDType.Mouse) return;
            var resolution = System.Windows.Forms.Screen.PrimaryScreen.Bounds;
            var filePath = SetRecorder(new System.Drawing.Size(resolution.Width, resolution.Height));
            if (filePath == null) return;
            // SetRecorder has already sized the output to the primary screen; a null path means it
            // showed its error, so nothing starts. Here no capture rectangle is given, unlike the
            // window and region paths.
            _recorder.SetRecordingScreen(1, null);
            ClearButtonHilight();
            var vm = this.DataContext as ScreenRecorderDialogViewModel;
            if (vm != null)
            {
                vm.OutputFilePath = filePath;
                vm.RecorderStart(true);
            }
        }

        private void WindowRecorderButton_Click(object sender, RoutedEventArgs e)
        {
            if (WindowRecorderButton.PushPenId.Type == PenIDType.Mouse) return;
            var window = this.Owner as MainWindow;
            // Works only while the dialog is visible and no other desktop selection is running. A
            // false from PrepareRecorderStart cancels before anything changes.
            if (window != null && this.Visibility == System.Windows.Visibility.Visible)
            {
                if (window.RegionSelectCanvas.SelectionMode != DesktopSelectionMode.None)
                {
                    return;
                }
                var vm = this.DataContext as ScreenRecorderDialogViewModel;
                if (vm.PrepareRecorderStart(true) == false)
                {
                    return;
                }
                // The dialog hides and the selected-window callback is attached before
                // SelectionMode starts the selection with this button's pen id;
                // wnd_DesktopWindowSelected shows the dialog again.
                this.Visibility = System.Windows.Visibility.Hidden;
                window.RegionSelectCanvas.WindowSelected += new DesktopWindowSelectedEventHandler(wnd_DesktopWindowSelected);
                window.RegionSelectCanvas.PenID = WindowRecorderButton.PushPenId;
                window.RegionSelectCanvas.SelectionMode = DesktopSelectionMode.TopWindow;
            }
        }

        /// <summary>
        /// Runs once per selection: it shows the dialog and detaches itself before checking for
        /// cancel, so a later selection does not call it again.
        /// </summary>
        void wnd_DesktopWindowSelected(object sender, DesktopWindowSelectedEventArgs e)
        {
            this.Visibility = System.Windows.Visibility.Visible;
            var window = this.Owner as MainWindow;
            window.RegionSelectCanvas.WindowSelected -= wnd_DesktopWindowSelected;
            if (e.IsCanceled == true)
            {
                return;
            }
            var hWnd = e.WindowHandle;
            PInvokeUtil.RECT rect = new PInvokeUtil.RECT();
            PInvokeUtil.GetWindowRect(new HandleRef(this, hWnd), out rect);
            //---録画範囲：ディスプレイ内に収める
            var screenBounds = System.Windows.Forms.Screen.PrimaryScreen.Bounds;
            // Clamps the window rectangle to the primary screen. Example on a 1920-wide screen at
            // X 0: X 1700 with Width 400 ends at 2100, so Width becomes 1920 − 1700 = 220.
            if (rect.X < screenBounds.X)
            {
                rect.X = screenBounds.X;
            }
            if (rect.X + rect.Width > screenBounds.X + screenBounds.Width)
            {
                rect.Width = screenBounds.X + screenBounds.Width - rect.X;
            }
            if (rect.Y < screenBounds.Y)
            {
                rect.Y = screenBounds.Y;
            }
            if (rect.Y + rect.Height > screenBounds.Y + screenBounds.Height)
            {
                rect.Height = screenBounds.Y + screenBounds.Height - rect.Y;
            }
            // The output size is the clamped rectangle, and the same rectangle is passed as the
            // capture area.
            var filePath = SetRecorder(new System.Drawing.Size(rect.Width, rect.Height));
            if (filePath == null) return;
            _recorder.SetRecordingScreen(1, new System.Drawing.Rectangle(rect.X, rect.Y, rect.Width, rect.Height));
            var vm = this.DataContext as ScreenRecorderDialogViewModel;
            if (vm != null)
            {
                vm.OutputFilePath = filePath;
                vm.RecorderStart(false);
            }
            // Set only after recording has been started; the cancel and SetRecorder-failure paths
            // leave it unchanged.
            e.IsSelectionFrameDelayClose = true;
        }

        /// <summary>
        /// Same flow as the window button, but with Region mode and the region callback.
        /// </summary>
        private void RegionRecorderButton_Click(object sender, RoutedEventArgs e)
        {
            if (RegionRecorderButton.PushPenId.Type == PenIDType.Mouse) return;
            var window = this.Owner as MainWindow;
            if (window != null && this.Visibility == System.Windows.Visibility.Visible)
            {
                if (window.RegionSelectCanvas.SelectionMode != DesktopSelectionMode.None)
                {
                    return;
                }
                var vm = this.DataContext as ScreenRecorderDialogViewModel;
                if (vm.PrepareRecorderStart(true) == false)
                {
                    return;
                }
                this.Visibility = System.Windows.Visibility.Hidden;
                window.RegionSelectCanvas.RegionSelected += new DesktopRegionSelectedEventHandler(wnd_DesktopRegionSelected);
                window.RegionSelectCanvas.PenID = RegionRecorderButton.PushPenId;
                window.RegionSelectCanvas.SelectionMode = DesktopSelectionMode.Region;                
            }
        }

         /// <summary>
         /// Region counterpart of wnd_DesktopWindowSelected: it shows the dialog, detaches itself
         /// and stops on cancel.
         /// </summary>
         void wnd_DesktopRegionSelected(object sender, DesktopRegionSelectedEventArgs e)
        {
            this.Visibility = System.Windows.Visibility.Visible;
            var window = this.Owner as MainWindow;
            window.RegionSelectCanvas.RegionSelected -= wnd_DesktopRegionSelected;
            if (e.IsCanceled == true)
            {
                return;
            }
            var regionBounds = e.Bounds;
            // A region under 8 in either dimension does not record. The error is shown later
            // through BeginInvoke, with pen input blocked, the cursor shown and the box placed at
            // the region's corner; afterwards the cursor goes back to IsPrevShowCursor.
            if (regionBounds.Width < ScreenRecorderDialog.MIN_RECORDER_WIDTH ||
                regionBounds.Height < ScreenRecorderDialog.MIN_RECORDER_HEIGHT)
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    var vm = this.DataContext as ScreenRecorderDialogViewModel;
                    if (vm != null)
                    {
                        vm.ForceEnabledIgnorePen(true);
                        MainWindowViewModel.IsShowCursor = true;
                    }
                    //---録画範囲：小さすぎる
                    string size = string.Format("{0}x{1}", ScreenRecorderDialog.MIN_RECORDER_WIDTH,ScreenRecorderDialog.MIN_RECORDER_HEIGHT);
                    string message = string.Format(
                        Message.Error.RectangleRecordFailed_034, size);
                    MessageBox.DisplayPosition = regionBounds.Location;
                    MessageBox.Show(this.Owner, message, null,
                        MessageBoxButton.OK, MessageBoxImage.Error);
                    if (vm != null)
                    {
                        vm.ForceEnabledIgnorePen(false);
                        MainWindowViewModel.IsShowCursor = MainWindowViewModel.IsPrevShowCursor;
                    }
                }));
                return;
            }
            // The region's double bounds are truncated to int for both the output size and the
            // capture rectangle.
            var filePath = SetRecorder(new System.Drawing.Size((int)regionBounds.Width,
                (int)regionBounds.Height));
            if (filePath == null) return;
            _recorder.SetRecordingScreen(1, new System.Drawing.Rectangle((int)regionBounds.X,
                (int)regionBounds.Y, (int)regionBounds.Width, (int)regionBounds.Height));

            var vmBase = this.DataContext as ScreenRecorderDialogViewModel;
            if (vmBase != null)
            {
                vmBase.OutputFilePath = filePath;
                vmBase.RecorderStart(false);
            }

            e.IsSelectionFrameDelayClose = true;
        }

        /// <summary>
        /// One button both starts and resumes: it asks the Recorder directly, resumes when it is
        /// Paused and starts in every other state, including Unknown.
        /// </summary>
        private void RunRecorderButton_Click(object sender, RoutedEventArgs e)
        {
            var vm = this.DataContext as ScreenRecorderDialogViewModel;
            if (vm != null)
            {
                RecorderState state = RecorderState.RecorderState_Unknown;
                _recorder.GetStatus(out state);
                if (state == RecorderState.RecorderState_Paused)
                {
                    vm.RecorderResume();
                }
                else
                {
                    vm.RecorderStart(true);
                }               
            }
        }
               
        /// <summary>
        /// Pause goes through the view model rather than the Recorder directly.
        /// </summary>
        private void PauseRecorderButton_Click(object sender, RoutedEventArgs e)
        {
            var vm = this.DataContext as ScreenRecorderDialogViewModel;
            if (vm != null)
            {
                vm.RecorderSuspend();
            }
        }

        /// <summary>
        /// Stop is also left to the view model, which owns the recording state.
        /// </summary>
        private void StopRecorderButton_Click(object sender, RoutedEventArgs e)
        {
            var vm = this.DataContext as ScreenRecorderDialogViewModel;
            if (vm != null)
            {
                vm.RecorderStop();
            }
        }

        private void SettingOpenButton_Click(object sender, RoutedEventArgs e)
        {
            // Blocks a press that arrives while the command from an earlier press is still
            // executing.
            if (_openSetting == true) return;
            var vm = this.DataContext as ScreenRecorderDialogViewModel;
            if (vm != null)
            {
                var parent = vm.Parent as MainWindowViewModel;
                if (parent != null)
                {
                    // The flag is set only when a parent view model exists; the parameter
                    // collection carries the pressing pen id, no menu position and the value 4.
                    _openSetting = true;
                    parent.AppSettingCommand.Execute(
                        new CommandParameterCollection()
                        {
                            this.SettingOpenButton.PushPenId,
                            DrawingMenuPosition.None,
                            4
                        });
                    _openSetting = false;
                }
            }
         }
   
        //--------------------------------
  
        private string SetRecorder(System.Drawing.Size outputResolution)
        {
            // Defaults used when the file type is neither WMV nor AVI, or when the quality matches
            // no branch: Avi format, ".wmv" extension, Uniform stretch, 1280x720, 30 fps, empty
            // profile path.
            string ext = ".wmv";
            FormatType format = FormatType.Avi;
            StretchType stretch = StretchType.Uniform;
            System.Drawing.Size resolution = new System.Drawing.Size(1280, 720);
            int fps = 30;
            string path = "";
            // ユーザー設定値取り込み
            if (SettingModel.UserProperties.MovieRecording.FileType == MovieFileType.WMV)
            {
                #region “wmv”

                // For WMV, the quality setting alone picks the resolution, fps and profile path
                // from RecorderUtil.Wmv; outputResolution is not used.
                format = FormatType.Wmv;
                stretch = StretchType.Uniform;
                ext = ".wmv";
            
                    // Each quality has a profile with and without audio, chosen by
                    // IsAudioRecording; SetWmvProfilePath later applies it.
                    if (SettingModel.UserProperties.MovieRecording.Quality == MovieQuality.High)
                    {
                        //高解像度のHD
                        resolution = RecorderUtil.Wmv.High.Resolution;
                        fps = RecorderUtil.Wmv.High.Fps;
                        if (SettingModel.UserProperties.MovieRecording.IsAudioRecording)
                        {
                            path = RecorderUtil.Wmv.High.ProfilePath;
                        }
                        else
                        {
                            path = RecorderUtil.Wmv.High.ProfileNoAudioPath;
                        }
                    }
                    else if (SettingModel.UserProperties.MovieRecording.Quality == MovieQuality.Standard)
                    {
                        //標準解像度のXGA
                        resolution = RecorderUtil.Wmv.Standard.Resolution;
                        fps = RecorderUtil.Wmv.Standard.Fps;
                        if (SettingModel.UserProperties.MovieRecording.IsAudioRecording)
                        {
                            path = RecorderUtil.Wmv.Standard.ProfilePath;
                        }
                        else
                        {
                            path = RecorderUtil.Wmv.Standard.ProfileNoAudioPath;
                        }
                    }
                    else if (SettingModel.UserProperties.MovieRecording.Quality == MovieQuality.Long)
                    {
                        //長時間向け
                        resolution = RecorderUtil.Wmv.Long.Resolution;
                        fps = RecorderUtil.Wmv.Long.Fps;
                        if (SettingModel.UserProperties.MovieRecording.IsAudioRecording)
                        {
                            path = RecorderUtil.Wmv.Long.ProfilePath;
                        }
                        else
                        {
                            path = RecorderUtil.Wmv.Long.ProfileNoAudioPath;
                        }
                    }
                    #endregion
            }
            else if (SettingModel.UserProperties.MovieRecording.FileType == MovieFileType.AVI)
            {
                #region “avi”
                // For AVI, the output keeps the capture size with Fill stretch, unless it is
                // larger than RecorderUtil.Avi.LimitResolution in either dimension.
                format = FormatType.Avi;
                // 「avi」 では stretch を Fill に。
                stretch = StretchType.Fill;
                ext = ".avi";
                // 解像度が上限より大きい場合は、縦横比を保って上限に収める。
                System.Drawing.Size resolution2 = outputResolution;
                // An oversize capture is scaled down to fit the limit with its aspect ratio kept,
                // and stretch becomes Uniform.
                if (RecorderUtil.Avi.LimitResolution.Width < resolution2.Width ||
                    RecorderUtil.Avi.LimitResolution.Height < resolution2.Height)
                {
                    stretch = StretchType.Uniform;
                    // Cross-multiplying compares aspect ratios without dividing. Example with a
                    // 1280x720 limit and a 1920x1200 capture: 1280·1200 = 1,536,000 ≥ 720·1920 =
                    // 1,382,400, so height governs, scale 0.6 and width (int)(0.6·1920) = 1152,
                    // giving 1152x720.
                    if (RecorderUtil.Avi.LimitResolution.Width * resolution2.Height >= RecorderUtil.Avi.LimitResolution.Height * resolution2.Width)
                    {
                        double scale = (double)RecorderUtil.Avi.LimitResolution.Height / (double)resolution2.Height;
                        int width = (int)(scale * resolution2.Width);
                        resolution2 = new System.Drawing.Size(width, RecorderUtil.Avi.LimitResolution.Height);
                    }
                    else
                    {
                        double scale = (double)RecorderUtil.Avi.LimitResolution.Width / (double)resolution2.Width;
                        int height = (int)(scale * resolution2.Height);
                        resolution2 = new System.Drawing.Size(RecorderUtil.Avi.LimitResolution.Width, height);
                    }
                }
                // For AVI, quality picks only the fps; every branch uses the same resolution2.
                if (SettingModel.UserProperties.MovieRecording.Quality == MovieQuality.High)
                {
                    //高解像度のHD
                    resolution = resolution2;
                    fps = RecorderUtil.Avi.High.Fps;
                }
                else if (SettingModel.UserProperties.MovieRecording.Quality == MovieQuality.Standard)
                {
                        //標準解像度のXGA
                    resolution = resolution2;
                    fps = RecorderUtil.Avi.Standard.Fps;
                }
                else if (SettingModel.UserProperties.MovieRecording.Quality == MovieQuality.Long)
                {
                        //長時間向け
                        resolution = resolution2;
                        fps = RecorderUtil.Avi.Long.Fps;
                }
                #endregion
            }
            // The name is chosen before any recorder call and no file is created here, so
            // uniqueness is only checked against files already on disk.
            var outFilePath = CreateUniqueFilePath(SettingModel.UserProperties.MovieRecording.DocumentDirectoryPath, ext, null);
            {
                try
                {
                    // Every step returns an int result where a negative value is failure. Each
                    // failure jumps to the one catch, which shows a generic error and returns
                    // null, the signal callers use to skip starting.
                    int hr = 0;
                    //----------------------------------------
                    // レコーダー作成      
                    _recorder.Destory();
                    // Destory runs first, so each capture starts from a freshly initialized
                    // recorder rather than the previous configuration.
                    hr = _recorder.Initialize(format);
                    if (hr < 0) throw new Exception();
                    //----------------------------------------
                    int dpiX = 96, dpiY = 96;
                    // The system DPI is passed to the recorder before the output size is set.
                    DPIUtil.GetDPI(out dpiX, out dpiY);
                    hr = _recorder.SetDpi(dpiX, dpiY);
                    if (hr < 0) throw new Exception();
                    // 出力情報
                    hr = _recorder.SetOutputInfo(resolution, fps, stretch);
                    if (hr < 0) throw new Exception();
                    // ファイル名
                    hr = _recorder.SetOutpuFileName(outFilePath);
                    if (hr < 0) throw new Exception();
                    // The last step depends on the format: WMV gets its profile path and AVI its
                    // audio flag. If the type is neither, hr still holds the file-name result.
                    if (SettingModel.UserProperties.MovieRecording.FileType == MovieFileType.WMV)
                    {
                        hr = _recorder.SetWmvProfilePath(path);
                    }
                    else if (SettingModel.UserProperties.MovieRecording.FileType == MovieFileType.AVI)
                    {
                        hr = _recorder.SetAviAudioRec(SettingModel.UserProperties.MovieRecording.IsAudioRecording);
                    }
                    if (hr < 0) throw new Exception();
                }
                catch (Exception)
                {
                    MessageBox.Show(this.Owner, Message.Error.MovieRecordingRunningError_036, null,
                        MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return null;
                }
            }
            return outFilePath;
        }

        //--------------------------------

        /// <summary>
        /// フォルダ位置と拡張子のみ指定してユニークなファイルパスを取得する。
        /// </summary>
        /// <param name="dirPath">フォルダパス。</param>
        /// <param name="ext">拡張子</param>
        /// <param name="dateTime">日時。省略時は現在日時。</param>
        /// <returns>ユニークなファイルパス。</returns>
        /// <remarks>[例]wbYYYYMMDDHHMM</remarks>
        private string CreateUniqueFilePath(string dirPath, string ext, DateTime? dateTime)
        {
            // Name pattern: "wb", a four-digit year, then two-digit month, day, hour and minute,
            // plus ext. Only minutes are in the name, so two recordings in the same minute
            // collide.
            DateTime dt = dateTime ?? DateTime.Now;
            var query = string.Format("wb{0:D4}{1:D2}{2:D2}{3:D2}{4:D2}",
                dt.Year, dt.Month, dt.Day, dt.Hour, dt.Minute);
            var name = string.Format("{0}{1}", query, ext);
            var path = System.IO.Path.Combine(dirPath, name);
            if (File.Exists(path) == true)
            {
                //枝番号を付与してユニークにする
                int i = 1;
                do
                {
                    // On a collision it tries _001, _002 and so on until a free name is found; D3
                    // sets only the minimum width, so _1000 follows _999.
                    name = string.Format("{0}_{1:D3}{2}", query, i++, ext);
                    path = System.IO.Path.Combine(dirPath, name);
                } while (File.Exists(path) == true);
            }
            return path;
        }

        /// <summary>
        /// Keeps the view model's Location at the window's top-left in screen coordinates and
        /// clears button highlights and tooltips on every move.
        /// </summary>
        private void ScreenRecorderDialog_LocationChanged(object sender, EventArgs e)
        {
            var vm = this.DataContext as ScreenRecorderDialogViewModel;
            if (vm != null)
            {
                var control = (UIElement)sender;
                vm.Location = control.PointToScreen(new System.Windows.Point(0, 0));
                // While parked (minimized), a Top moved back within the primary monitor's vertical
                // range is pushed back to -3000, keeping the parked dialog out of view.
                if (vm.IsMinimized == true)
                {
                    var bounds = PInvokeUtil.GetPrimaryMonitorBounds();
                    if (bounds.Top <= this.Top && this.Top <= bounds.Bottom)
                    {
                        this.Top = -3000;
                    }
                }
            }
            ButtonBase[] buttons = new ButtonBase[]{ScreenRecorderButton,WindowRecorderButton,RegionRecorderButton,
                RunRecorderButton,PauseRecorderButton,StopRecorderButton,SettingOpenButton};
            
            foreach (var button in buttons)
            {
                button.ClearHilight();
                button.CloseToolTip();
            }
        }

        /// <summary>
        /// Activating the dialog always closes the owner's submenu. On Windows 7, it first
        /// reactivates the drawing form when a left or right submenu panel is open.
        /// </summary>
        private void ScreenRecorderDialog_Activated(object sender, EventArgs e)
        {
            MainWindow window = this.Owner as MainWindow;
            if (window != null)
            {
                if (Environment.OSVersion.IsWindows7())
                {
                    if (window._menuL.SubMenuPanel != null ||
                        window._menuR.SubMenuPanel != null)
                    {
                        window.ActivateDrawingForm(true);
                    }
                }
                window.CloseSubMenu();
            }
        }

        #region ZmShowWindow Members

        /// <summary>
        /// Hides the base IsEnabled. Assigning it resets the reference count to match, overriding
        /// any SetEnabled(false) calls still outstanding.
        /// </summary>
        new public bool IsEnabled
        {
            get
            {
                return base.IsEnabled;
            }
            set
            {
                if (value == true)
                {
                    _enabledRefCount = 1;
                }
                else
                {
                    _enabledRefCount = 0;
                }
                base.IsEnabled = value;
            }
        }

        /// <summary>
        /// Counted enable: n calls with false need n calls with true. Example from 1: false → 0
        /// (disabled), false → −1, true → 0 (the post-increment saw −1, so still disabled), true →
        /// 1 (enabled). An extra true at 1 makes 2, which then needs two falses.
        /// </summary>
        public void SetEnabled(bool enabled)
        {
            if (enabled == true)
            {
                if (_enabledRefCount++ == 0)
                {
                    base.IsEnabled = true;
                }
            }
            else if (--_enabledRefCount == 0)
            {
                base.IsEnabled = false;
            }
        }

        /// <summary>
        /// Hiding does not change Visibility: it saves Top, moves the window to Top -3000 and marks
        /// the view model minimized. Showing restores the saved Top.
        /// </summary>
        public void SetVisibility(System.Windows.Visibility visibility)
        {
            var vm = this.DataContext as ScreenRecorderDialogViewModel;
            if (visibility != System.Windows.Visibility.Visible)
            {
                // Only the first hide saves Top, so repeated hides keep the original position.
                if (_orgTop == null)
                {
                    _orgTop = this.Top;
                    this.Top = -3000;
                    vm.IsMinimized = true;
                }
            }
            else
            {
                if (_orgTop != null)
                {
                    var window = this.Owner as MainWindow;
                    var winVM = window.DataContext as MainWindowViewModel;
                    double dpiX, dpiY;
                    DPIUtil.GetDPIScale(out dpiX, out dpiY);
                    vm.IsMinimized = false;
                    var tmp = _orgTop.Value;
                    _orgTop = null;
                    // The restored Top is clamped to at least 0 and at most CanvasBounds.Bottom /
                    // dpiY − ActualHeight. Example at scale 1 with canvas bottom 1080 and height
                    // 100: saved 900 stays 900, −50 becomes 0, and 1050 becomes 980.
                    this.Top = Math.Min(Math.Max(tmp, 0), winVM.CanvasBounds.Bottom / dpiY - this.ActualHeight);
                }
            }
        }
        #endregion
    }
}
