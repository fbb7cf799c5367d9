using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Collections.Generic;
using WpfApplicationFramework;
using WpfApplicationFramework.Helper;
using WpfApplicationFramework.Service;
using WpfApplicationFramework.View;
using WpfApplicationFramework.View.Helper;
using VisualTreeHelper = System.Windows.Media.VisualTreeHelper;
using WpfApplicationFramework.View.Utility;
using WhiteBoard.View.Resource.String;
using WhiteBoard.Model.Application;
using WhiteBoard.Model.DrawingObject;
using WhiteBoard.Model.Settings;
using WhiteBoard.Model.Utility;
using WhiteBoard.Model.Service.Input;
using WhiteBoard.Properties;
using WhiteBoard.View.Dialog;
using Point = System.Windows.Point;
using Size = System.Drawing.Size;
using Color = System.Drawing.Color;

namespace WhiteBoard.View.Dialog
{
    partial class ScreenCaptureDialog : ViewWindowBase, IPenTouchEventListener
    {
        /// <summary>
        /// Minimum region width and height accepted by wnd_DesktopRegionSelected; both values are
        /// also formatted into its error text.
        /// </summary>
        public const int MIN_CAPTURE_WIDTH = 8;
        public const int MIN_CAPTURE_HEIGHT = 8;
        /// <summary>
        /// Screen point in device pixels near which ScreenCaptureDialog_SizeChanged places the
        /// dialog; null leaves the position alone. It is static, so every instance shares it.
        /// </summary>
        public static Point? DisplayPosition { get; set; }
        /// <summary>
        /// Set to true at the end of OnLoaded and cleared in OnUnloaded. While it is still true,
        /// the constructor of a new instance clears it and returns before setting Owner or loading
        /// its XAML.
        /// </summary>
        static bool _isExecuted;
        /// <summary>
        /// Tick count in milliseconds taken in OnLoaded; OnClosing compares against it to refuse
        /// closes during the first second.
        /// </summary>
        int _showTime;
        /// <summary>
        /// Timer that ends window selection if no window is picked within
        /// Settings.Default.CaptureWindowSelectionTimeout seconds. It is null when no timeout is
        /// pending; both the timer callback and wnd_DesktopWindowSelected stop it and set it back
        /// to null.
        /// </summary>
        System.Windows.Threading.DispatcherTimer _wndSelectEndTimer;
        /// <summary>
        /// Set by OnTouchDown when a touch lands outside the sink combo box; OnTouchUp acts on it
        /// and resets it to false.
        /// </summary>
        bool _touchUpDeavtivate;
        /// <summary>
        /// Nesting counter for SetEnabled. It starts at 1 to match a window that starts enabled,
        /// and the IsEnabled setter resets it to 1 or 0.
        /// </summary>
        int _enabledRefCount = 1;

        static ScreenCaptureDialog()
        {
        }

        /// <summary>
        /// Owner must be a MainWindow; most handlers below cast Owner back to MainWindow and use
        /// its members directly.
        /// </summary>
        public ScreenCaptureDialog(MainWindow window)
        {
            // When the previous dialog's load is still flagged, this clears the flag and returns.
            // The instance is then left without Owner, XAML content or AutoMovableBounds.
            if (_isExecuted)
            {
                _isExecuted = false;
                return;
            }
            Owner = window;

            InitializeComponent();

            AutoMovableBounds = true;

            // Widens the sink combo box by 20 units when the low ten bits of the configured locale
            // ID equal 0x0c.
            if ((SettingModel.AppProperties.General.AppLocaleID & 0x3ff) == 0x0c)
            {
                this.SinkSelectComboBox.MinWidth += 20.0;
            }
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);

            // Installs the WndProc override below; OnSourceInitialized is the first point at which
            // the WPF window has a native handle.
            HookWndProc(true);
        }

        protected override void OnLoaded(object sender, RoutedEventArgs e)
        {
            base.OnLoaded(sender, e);

            // A flag of 0 deletes by command identifier, so each call removes the system-menu
            // entry with that id from this window's menu.
            var hSysMenu = PInvokeUtil.GetSystemMenu(Win32Window.GetWindowHandle(this), false);
            PInvokeUtil.DeleteMenu(hSysMenu, 0xF020, 0);
            PInvokeUtil.DeleteMenu(hSysMenu, 0xF030, 0);
            PInvokeUtil.DeleteMenu(hSysMenu, 0xF120, 0);
            PInvokeUtil.DeleteMenu(hSysMenu, 0xF000, 0);

            EnableToggleTouchEffect(false);

            // Any exception from the composition query is swallowed and RenderMode stays
            // unchanged; when composition is reported off, the window renders in software only.
            try
            {
                if (!PInvokeUtil.DwmIsCompositionEnabled())
                    RenderMode = System.Windows.Interop.RenderMode.SoftwareOnly;
            }
            catch (Exception)
            {
            }

            // Registers this window's handle with the pen/touch monitor service. OnClosing
            // unregisters it only when the close is not cancelled; if the service isn't found,
            // nothing is registered.
            var monitor = ServiceProvider.Default.GetService<IPenTouchMonitor>("WhiteBoard.Model.Service.PenTouchMonitor");
            if (monitor != null)
                monitor.RegsterTouchWindow(new Win32Window(this), false);

            // GetTickCount is cast to int here and in OnClosing. The unchecked subtraction there
            // therefore still gives the right difference across the 32-bit wraparound.
            _showTime = (int)PInvokeUtil.GetTickCount();

            // Set only after every step above has run; the constructor and OnUnloaded read and
            // clear it.
            _isExecuted = true;

            // On Windows 7 the drawing form is reactivated through BeginInvoke, so the call runs
            // after OnLoaded returns rather than inside it.
            if (Environment.OSVersion.IsWindows7())
            {
                var mainWindow = Owner as MainWindow;
                if (mainWindow != null)
                {
                    Dispatcher.BeginInvoke(new Action(() =>
                            {
                                mainWindow.ActivateDrawingForm(false);
                            }));
                }
            }
        }

        /// <summary>
        /// Tells the owner the dialog is gone. The finally block drops Topmost and clears
        /// _isExecuted even when CloseCaptureDialog throws, so the next constructor is not stopped
        /// by a stale flag.
        /// </summary>
        protected override void OnUnloaded(object sender, RoutedEventArgs e)
        {
            try
            {
                var window = Owner as MainWindow;
                if (window != null)
                {
                    window.CloseCaptureDialog();
                }
            }
            finally
            {
                Topmost = false;

                _isExecuted = false;
            }
        }

        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);

            var window = Owner as MainWindow;
            if (window != null)
            {
                // While the main window's text box is visible, activation is handed straight back
                // to the main window.
                if (window._textBox.IsVisible)
                {
                    window.Activate();
                }
            }
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            // Closes within 1000 ms of OnLoaded are cancelled. For example, a load at tick 50000
            // and a close request at 50600 give 600 and the close is refused, while a request at
            // 51200 goes through.
            if ((int)PInvokeUtil.GetTickCount() - _showTime < 1000)
            {
                e.Cancel = true;
            }

            // Unregistering only when the close proceeds keeps the registration from OnLoaded
            // alive across a cancelled close.
            var monitor = ServiceProvider.Default.GetService<IPenTouchMonitor>("WhiteBoard.Model.Service.PenTouchMonitor");
            if (monitor != null && !e.Cancel)
                monitor.UnregsterTouchWindow(new Win32Window(this));

            base.OnClosing(e);
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
        }

        /// <summary>
        /// Filters keyboard and non-client messages before the base handler sees them. Alt+F4
        /// returns at once without reaching the base; the other cases only set handled and then
        /// fall through to base.WndProc with that flag.
        /// </summary>
        protected override IntPtr WndProc(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            switch (msg)
            {
                case PInvokeUtil.WM_SYSKEYDOWN:
                    // F4 is marked handled, and every WM_SYSKEYDOWN, F4 or not, returns zero here
                    // without calling base.
                    if (wParam.ToInt32() == PInvokeUtil.VK_F4)
                    {
                        handled = true;                        
                    }
                    return IntPtr.Zero;
                case PInvokeUtil.WM_SYSCOMMAND:
                    // The low four bits of the system command are masked off before comparing with
                    // SC_KEYMENU, because the system uses those bits internally.
                    if ((wParam.ToInt32() & 0xFFF0) == PInvokeUtil.SC_KEYMENU)
                    {
                        handled = true;
                    }
                    break;
                case PInvokeUtil.WM_NCLBUTTONDOWN:
                    // Only a non-client left-button press with hit-test value 3 is marked handled;
                    // presses on other non-client areas are left unhandled.
                    if (wParam.ToInt32() == 3)
                    {
                        handled = true;
                    }
                    break;
                // These two message ids are always marked handled, whatever their parameters.
                case 0xA4:
                case 0xA7:
                    handled = true;
                    break;
            }

            return base.WndProc(hWnd, msg, wParam, lParam, ref handled);
        }

        #region IPenTouchEventListener メンバ

        /// <summary>
        /// Each listener member forwards to its private handler with a null PenInfo and turns any
        /// exception into false, so a failing handler never throws into the monitor.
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

        /// <summary>
        /// Returns false on any exception, like TouchDown.
        /// </summary>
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

        /// <summary>
        /// OnTouchMove can return true; an exception yields false, as in the other two members.
        /// </summary>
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

        /// <summary>
        /// On every size change, keeps the dialog near DisplayPosition but inside the primary
        /// screen, minus whichever side menus of the main window are visible.
        /// </summary>
        private void ScreenCaptureDialog_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            var window = sender as ScreenCaptureDialog;
            if (window == null)
                return;

            // Does nothing while DisplayPosition is null.
            if (DisplayPosition != null)
            {
                Rectangle rect = System.Windows.Forms.Screen.PrimaryScreen.Bounds;
                Point point = DisplayPosition.Value;
                int margin = 20;

                double scaleX, scaleY;
                // The point and screen rectangle are in device pixels and are divided by the DPI
                // scale to match Left and Top, which WPF keeps in device-independent units. At
                // scale 1.5, a 1920-wide screen becomes 1280.
                DPIUtil.GetDPIScale(out scaleX, out scaleY);
                point.X /= scaleX;
                point.Y /= scaleY;
                rect.X = (int)(rect.X / scaleX);
                rect.Y = (int)(rect.Y / scaleY);
                rect.Width = (int)(rect.Width / scaleX);
                rect.Height = (int)(rect.Height / scaleY);

                var mainWindow = this.Owner as MainWindow;
                if (mainWindow != null)
                {
                    // A visible left menu sets the usable area's left edge to the menu width and
                    // narrows the area by the same amount. The edge is set to the menu width, not
                    // added to the screen's X.
                    if (mainWindow._menuL.IsVisible)
                    {
                        Rect bounds = VisualTreeHelper.GetDescendantBounds(mainWindow._menuL);
                        bounds = mainWindow._menuL.TransformToAncestor(mainWindow).TransformBounds(bounds);

                        rect.X = (int)bounds.Width;
                        rect.Width -= (int)bounds.Width;
                    }

                    // A visible right menu only narrows the area from the right.
                    if (mainWindow._menuR.IsVisible)
                    {
                        Rect bounds = VisualTreeHelper.GetDescendantBounds(mainWindow._menuR);
                        bounds = mainWindow._menuR.TransformToAncestor(mainWindow).TransformBounds(bounds);

                        rect.Width -= (int)bounds.Width;
                    }

                    // MenuPosition decides the desktop menu's side. On the left, the left edge
                    // moves past the menu plus an extra 20, while the width shrinks by the menu
                    // width alone.
                    if (mainWindow._menuDesktop.IsVisible)
                    {
                        Rect bounds = VisualTreeHelper.GetDescendantBounds(mainWindow._menuDesktop);
                        bounds = mainWindow._menuDesktop.TransformToAncestor(mainWindow).TransformBounds(bounds);

                        if (mainWindow._menuDesktop.MenuPosition == DrawingMenuPosition.Left)
                        {
                            rect.X = (int)bounds.Width + 20;
                            rect.Width -= (int)bounds.Width;
                        }
                        else
                        {
                            rect.Width -= (int)bounds.Width;
                        }
                    }
                }

                // Clamps Left into rect.X to rect.Right - 20 - ActualWidth, with Min applied last
                // so the right bound wins when the range is empty. Example: point.X 1900, rect.X
                // 0, rect.Right 1920 and width 300 give min(1900, 1600) = 1600.
                window.Left = Math.Min(Math.Max(point.X, rect.X), rect.Right - margin - window.ActualWidth);
                // Same clamp vertically against rect.Y and rect.Bottom, with the same 20-unit
                // margin.
                window.Top = Math.Min(Math.Max(point.Y, rect.Y), rect.Bottom - margin - window.ActualHeight);
            }
        }

        /// <summary>
        /// Full-screen capture of the primary screen into the selected sink. Returns at once unless
        /// the button's PushPenId has a type other than None.
        /// </summary>
        private void ScreenCaptureButton_Click(object sender, RoutedEventArgs e)
        {
            var penId = this.ScreenCaptureButton.PushPenId;
            if (penId.Type == PenIDType.None)
                return;

            // Owner must be a MainWindow whose DataContext is a MainWindowViewModel, and this
            // dialog's DataContext must be a ScreenCaptureDialogViewModel; all three are used
            // without null checks.
            MainWindow window = Owner as MainWindow;
            MainWindowViewModel mainWindowVM = window.DataContext as MainWindowViewModel;
            ScreenCaptureDialogViewModel vm = DataContext as ScreenCaptureDialogViewModel;

            // Message boxes raised during this capture appear at the current cursor position.
            MessageBox.DisplayPosition = System.Windows.Forms.Cursor.Position.ToWindowsPoint();
            ClearButtonHilight();

            // Input suppression and the disabled thumbnail list set here are undone in the outer
            // finally, whichever branch runs or returns early.
            mainWindowVM.IgnorePenTouch = true;
            mainWindowVM.IgnoreKeyboardShortCut = true;
            window.ClearMouseOver();
            mainWindowVM.PageThumbnailListViewModel.IsEnabled = false;

            // Cursor erasing is queued on the dispatcher rather than run inline. The queued action
            // sleeps 500 ms on the UI thread before suppressing remote cursor drawing.
            this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    window.DrawingForm.CursorDrawingForm.EraseCursor(null);
                    window.RemoteCursorForm.EraseCursor(null);
                    System.Threading.Thread.Sleep(500);
                    window.RemoteCursorForm.IsNoDrawingCursor = true;
                }));

            try
            {
                // For the page sinks, StartCapture is asked first, with true for a new page. If it
                // refuses, the method returns and only the finally runs, so the dialog stays
                // visible.
                if (vm.SelectedCaptureSink == ScreenCaptureSinkType.NewPage || vm.SelectedCaptureSink == ScreenCaptureSinkType.CurrentPage)
                {
                    if (!window.StartCapture(vm.SelectedCaptureSink == ScreenCaptureSinkType.NewPage))
                        return;

                    // Hides this dialog, the main window and its tool dialogs before copying, so
                    // they don't appear in the image, and shows them again after EndCapture.
                    SetVisibility(Visibility.Hidden, true);
                    System.Drawing.Rectangle rect = System.Windows.Forms.Screen.PrimaryScreen.Bounds;
                    // The bitmap is sized to the primary screen and handed to EndCapture without
                    // being disposed here; only the Graphics is disposed.
                    Bitmap bitmap = new Bitmap(rect.Width, System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height);
                    using (Graphics g = Graphics.FromImage(bitmap))
                    {
                        // Adds a one-second wait before copying when desktop composition is off.
                        if (!PInvokeUtil.DwmIsCompositionEnabled())
                        {
                            System.Threading.Thread.Sleep(1000);
                        }

                        // Copies the primary screen's full size from desktop coordinate (0, 0) to
                        // the bitmap's origin.
                        CopyFromScreen(g, new System.Drawing.Point(0, 0), new System.Drawing.Point(0, 0), bitmap.Size);
                        window.EndCapture(bitmap);
                    }
                    SetVisibility(Visibility.Visible, true);
                }
                else if (vm.SelectedCaptureSink == ScreenCaptureSinkType.Clipboard)
                {
                    // Clipboard sink: the bitmap is disposed once SetImage returns, and any
                    // exception in this branch is swallowed without a message.
                    try
                    {
                        System.Drawing.Rectangle scrrenBounds = System.Windows.Forms.Screen.PrimaryScreen.Bounds;
                        using (Bitmap bitmap = new Bitmap(scrrenBounds.Width, System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height))
                        {
                            SetVisibility(Visibility.Hidden, true);
                            using (Graphics g = Graphics.FromImage(bitmap))
                            {
                                CopyFromScreen(g, new System.Drawing.Point(0, 0), new System.Drawing.Point(0, 0), bitmap.Size);
                            }
                            SetVisibility(Visibility.Visible, true);

                            System.Windows.Forms.Clipboard.SetImage(bitmap);
                        }
                    }
                    catch (Exception) { }
                }
                else if (vm.SelectedCaptureSink == ScreenCaptureSinkType.FileJPEG || vm.SelectedCaptureSink == ScreenCaptureSinkType.FileBMP)
                {
                    // Maps the sink to a file format; the enclosing condition admits only the two
                    // listed sinks.
                    PictureFileFormatType format = PictureFileFormatType.None;
                    switch (vm.SelectedCaptureSink)
                    {
                        case ScreenCaptureSinkType.FileJPEG:
                            format = PictureFileFormatType.JPEG;
                            break;
                        case ScreenCaptureSinkType.FileBMP:
                            format = PictureFileFormatType.BMP;
                            break;
                        default:
                            return;
                    }

                    // On page boards the save goes through PictureSaveCommand, using the drawing
                    // form's viewport as bounds plus a shade image. On the desktop board the
                    // screen is copied directly and passed to SaveBitmap.
                    if (mainWindowVM.CurrentBoardType != DrawingBoardType.Desktop)
                    {
                        // beginSaveAction is given to the command as a callback that shows the
                        // windows again and sets isVisible. The finally then shows them only if
                        // the callback never ran.
                        Action beginSaveAction = null;
                        {
                            Rectangle viewport = window.DrawingForm.Viewport;
                            Size size = window.DrawingForm.Size;
                            float scale = window.DrawingForm.DrawingScale;
                            Rect bounds = new Rect(viewport.X, viewport.Y, size.Width, size.Height);
                            SetVisibility(Visibility.Hidden, true);
                            bool isVisible = false;
                            // CreateShadeImage returns null when no shade or spotlight dialog is
                            // open; the using statement accepts null and disposes the image
                            // otherwise.
                            using (Bitmap image = CreateShadeImage())
                            {
                                try
                                {
                                    if (beginSaveAction == null)
                                        beginSaveAction = new Action(() =>
                                        {
                                            try
                                            {
                                                SetVisibility(Visibility.Visible, true);
                                                isVisible = true;
                                            }
                                            catch (Exception) { }
                                        });
                                    var onBeginSaveImageAction = beginSaveAction;
                                    // Ten positional values. Apart from the format, bounds,
                                    // callback and shade image, their meaning is set by
                                    // PictureSaveCommand, so keep their order and count unchanged.
                                    mainWindowVM.PictureSaveCommand.Execute(new CommandParameterCollection
                                    {
                                        new PenID(),
                                        DrawingMenuPosition.None,
                                        format,
                                        bounds,
                                        false,
                                        true,
                                        onBeginSaveImageAction,
                                        false,
                                        image,
                                        true,
                                    });
                                }
                                finally
                                {
                                    // Shows the windows again if the callback never ran, including
                                    // when Execute throws.
                                    if (!isVisible)
                                        SetVisibility(Visibility.Visible, true);
                                }
                            }
                        }
                    }
                    else
                    {
                        // Desktop board: the whole primary screen is copied, the windows are shown
                        // again, and the bitmap then goes to SaveBitmap.
                        using (Bitmap bitmap = new Bitmap(System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width, System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height))
                        {
                            SetVisibility(Visibility.Hidden, true);
                            using (Graphics g = Graphics.FromImage(bitmap))
                            {
                                CopyFromScreen(g, new System.Drawing.Point(0, 0), new System.Drawing.Point(0, 0), bitmap.Size);
                            }
                            SetVisibility(Visibility.Visible, true);

                            mainWindowVM.SaveBitmap(bitmap, format);
                        }
                    }
                }

                // After a sink finishes without an early return, the dialog activates itself; on
                // Windows 7 the drawing form is then reactivated through a queued call.
                Activate();

                if (Environment.OSVersion.IsWindows7())
                {
                    Dispatcher.BeginInvoke(new Action(() =>
                        {
                            window.ActivateDrawingForm(false);
                        }));
                }
            }
            finally
            {
                // Restores the input flags, the thumbnail list and remote cursor drawing on every
                // path, including early returns and exceptions.
                mainWindowVM.PageThumbnailListViewModel.IsEnabled = true;
                mainWindowVM.IgnorePenTouch = false;
                mainWindowVM.IgnoreKeyboardShortCut = false;
                window.RemoteCursorForm.IsNoDrawingCursor = false;
            }
        }

        /// <summary>
        /// Starts window selection by arming RegionSelectCanvas in window mode; the capture itself
        /// happens in wnd_DesktopWindowSelected. The dialog stays hidden until that handler or the
        /// timeout shows it again.
        /// </summary>
        private void WindowCaptureButton_Click(object sender, RoutedEventArgs e)
        {
            if (this.WindowCaptureButton.PushPenId.Type == PenIDType.None)
                return;

            MainWindow window = Owner as MainWindow;
            MainWindowViewModel mainWindowVM = window.DataContext as MainWindowViewModel;
            ScreenCaptureDialogViewModel vm = DataContext as ScreenCaptureDialogViewModel;

            // Refuses to start while any desktop selection is active, so the selection handler is
            // never subscribed twice.
            if (window.RegionSelectCanvas.SelectionMode != DesktopSelectionMode.None)
                return;

            MessageBox.DisplayPosition = System.Windows.Forms.Cursor.Position.ToWindowsPoint();
            ClearButtonHilight();

            mainWindowVM.IgnorePenTouch = true;
            mainWindowVM.IgnoreKeyboardShortCut = true;
            window.ClearMouseOver();
            mainWindowVM.PageThumbnailListViewModel.IsEnabled = false;

            // Only this dialog is hidden here, through Visibility rather than SetVisibility; the
            // main window is not moved off-screen.
            Visibility = System.Windows.Visibility.Hidden;
            if (vm.SelectedCaptureSink == ScreenCaptureSinkType.NewPage || vm.SelectedCaptureSink == ScreenCaptureSinkType.CurrentPage)
            {
                // If StartCapture refuses, the state set above is undone and no selection starts;
                // remote cursor drawing has not been touched yet.
                if (!window.StartCapture(vm.SelectedCaptureSink == ScreenCaptureSinkType.NewPage))
                {
                    Visibility = System.Windows.Visibility.Visible;
                    mainWindowVM.IgnorePenTouch = false;
                    mainWindowVM.IgnoreKeyboardShortCut = false;
                    mainWindowVM.PageThumbnailListViewModel.IsEnabled = true;
                    return;
                }
            }

            // The handler is subscribed and the pushing pen recorded before SelectionMode leaves
            // None.
            window.RegionSelectCanvas.WindowSelected += new DesktopWindowSelectedEventHandler(wnd_DesktopWindowSelected);
            window.RegionSelectCanvas.PenID = this.WindowCaptureButton.PushPenId;
            window.RegionSelectCanvas.SelectionMode = DesktopSelectionMode.Window;

            // A timeout of zero or less creates no timer, so the selection waits without limit.
            if (Settings.Default.CaptureWindowSelectionTimeout > 0)
            {
                // This DispatcherTimer constructor starts the timer at once, and the callback runs
                // on this dialog's dispatcher at Background priority.
                _wndSelectEndTimer = new System.Windows.Threading.DispatcherTimer(TimeSpan.FromSeconds(Settings.Default.CaptureWindowSelectionTimeout), System.Windows.Threading.DispatcherPriority.Background, (s, ev) => 
                    {
                        // The callback stops the timer and clears the field first, so it fires at
                        // most once.
                        if (_wndSelectEndTimer != null)
                        {
                            _wndSelectEndTimer.Stop();
                            _wndSelectEndTimer = null;
                        }

                        // If the selection has already ended, nothing more is done.
                        if (window.RegionSelectCanvas.SelectionMode == DesktopSelectionMode.None)
                            return;

                        try
                        {
                            // Cancels the selection and unsubscribes. Removing a new delegate
                            // instance works because delegates compare equal by target and method.
                            window.RegionSelectCanvas.SelectionMode = DesktopSelectionMode.None;
                            window.RegionSelectCanvas.WindowSelected -= new DesktopWindowSelectedEventHandler(wnd_DesktopWindowSelected);

                            // Shows the failure message owned by the main window. Exceptions here
                            // are swallowed, and the finally restores state either way.
                            MessageBox.Show(this.Owner, Message.Error.ScreenCaptureFailed_049, null, MessageBoxButton.OK, MessageBoxImage.Error);
                        }
                        catch (Exception) { }
                        finally
                        {
                            // The same restore as after a normal selection, including showing and
                            // activating the dialog.
                            mainWindowVM.PageThumbnailListViewModel.IsEnabled = true;
                            mainWindowVM.IgnorePenTouch = false;
                            mainWindowVM.IgnoreKeyboardShortCut = false;
                            this.Visibility = System.Windows.Visibility.Visible;
                            this.Activate();
                            window.RemoteCursorForm.IsNoDrawingCursor = false;
                        }
                    }, this.Dispatcher);
            }
        }

        /// <summary>
        /// Handles one armed selection. It unsubscribes and stops the timeout first, then captures
        /// the chosen window into the selected sink; the finally restores input and visibility even
        /// when the selection was cancelled.
        /// </summary>
        private void wnd_DesktopWindowSelected(object sender, DesktopWindowSelectedEventArgs e)
        {
            MainWindow window = Owner as MainWindow;
            MainWindowViewModel mainWindowVM = window.DataContext as MainWindowViewModel;
            ScreenCaptureDialogViewModel vm = DataContext as ScreenCaptureDialogViewModel;

            window.RegionSelectCanvas.WindowSelected -= new DesktopWindowSelectedEventHandler(wnd_DesktopWindowSelected);
            if (_wndSelectEndTimer != null)
            {
                _wndSelectEndTimer.Stop();
                _wndSelectEndTimer = null;
            }

            try
            {
                // A cancelled selection goes straight to the finally, which undoes the state set
                // by WindowCaptureButton_Click.
                if (e.IsCanceled)
                    return;

                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    window.DrawingForm.CursorDrawingForm.EraseCursor(null);
                    window.RemoteCursorForm.EraseCursor(null);
                    System.Threading.Thread.Sleep(500);
                    window.RemoteCursorForm.IsNoDrawingCursor = true;
                }));

                // Page and clipboard sinks run synchronously here, before the finally.
                if (vm.SelectedCaptureSink == ScreenCaptureSinkType.NewPage || vm.SelectedCaptureSink == ScreenCaptureSinkType.CurrentPage)
                {
                    // Message boxes from EndCapture appear 100 units left of the click point.
                    var clickLocation = e.ClickLocation;
                    MessageBox.DisplayPosition = new Point(clickLocation.X - 100.0, e.ClickLocation.Y);

                    if (!PInvokeUtil.DwmIsCompositionEnabled())
                    {
                        System.Threading.Thread.Sleep(1000);
                    }

                    // CaptureWindow copies from the screen, not from the window itself, so
                    // whatever covers the target at that moment appears in the image.
                    SetVisibility(Visibility.Hidden, true);
                    try
                    {
                        // Ownership of the bitmap passes to EndCapture; it is not disposed here.
                        Bitmap bitmap = CaptureWindow(e.WindowHandle);
                        window.EndCapture(bitmap);
                    }
                    finally
                    {
                        SetVisibility(Visibility.Visible, true);
                    }
                }
                else if (vm.SelectedCaptureSink == ScreenCaptureSinkType.Clipboard)
                {
                    // Clipboard sink: failures are swallowed, and the windows are shown again in
                    // finally.
                    SetVisibility(Visibility.Hidden, true);
                    try
                    {
                        using (Bitmap bitmap = CaptureWindow(e.WindowHandle))
                        {
                            System.Windows.Forms.Clipboard.SetImage(bitmap);
                        }
                    }
                    catch (Exception) { }
                    finally
                    {
                        SetVisibility(Visibility.Visible, true);
                    }
                }
                else if (vm.SelectedCaptureSink == ScreenCaptureSinkType.FileJPEG)
                {
                    // File sinks are queued and run after this method's finally has already made
                    // the dialog visible. The queued action hides it again, captures, shows it
                    // before SaveBitmap and clears IsNoDrawingCursor itself.
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        SetVisibility(Visibility.Hidden, true);
                        try
                        {
                            using (Bitmap bitmap = CaptureWindow(e.WindowHandle))
                            {
                                SetVisibility(Visibility.Visible, true);

                                mainWindowVM.SaveBitmap(bitmap, PictureFileFormatType.JPEG);
                            }
                        }
                        catch (Exception)
                        {
                            SetVisibility(Visibility.Visible, true);
                        }
                        // The cursor-erasing action queued earlier sets IsNoDrawingCursor to true
                        // after the finally has cleared it; this line runs later in queue order
                        // and clears it again.
                        window.RemoteCursorForm.IsNoDrawingCursor = false;
                    }));
                }
                else if (vm.SelectedCaptureSink == ScreenCaptureSinkType.FileBMP)
                {
                    // BMP counterpart of the JPEG branch above.
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        SetVisibility(Visibility.Hidden, true);
                        try
                        {
                            using (Bitmap bitmap = CaptureWindow(e.WindowHandle))
                            {
                                SetVisibility(Visibility.Visible, true);

                                mainWindowVM.SaveBitmap(bitmap, PictureFileFormatType.BMP);
                            }
                        }
                        catch (Exception)
                        {
                            SetVisibility(Visibility.Visible, true);
                        }
                        window.RemoteCursorForm.IsNoDrawingCursor = false;
                    }));
                }
            }
            catch (Exception) { }
            finally
            {
                // Runs before the queued file saves above have executed.
                mainWindowVM.PageThumbnailListViewModel.IsEnabled = true;
                mainWindowVM.IgnorePenTouch = false;
                mainWindowVM.IgnoreKeyboardShortCut = false;
                Visibility = System.Windows.Visibility.Visible;
                Activate();
                window.RemoteCursorForm.IsNoDrawingCursor = false;
            }
        }

        /// <summary>
        /// Starts rectangle selection with the same guards and rollback as
        /// WindowCaptureButton_Click. There is no timeout, so the dialog stays hidden until the
        /// region handler runs.
        /// </summary>
        private void RegionCaptureButton_Click(object sender, RoutedEventArgs e)
        {
            if (this.RegionCaptureButton.PushPenId.Type == PenIDType.None)
                return;

            MainWindow window = Owner as MainWindow;
            MainWindowViewModel mainWindowVM = window.DataContext as MainWindowViewModel;
            ScreenCaptureDialogViewModel vm = DataContext as ScreenCaptureDialogViewModel;

            if (window.RegionSelectCanvas.SelectionMode != DesktopSelectionMode.None)
                return;

            MessageBox.DisplayPosition = System.Windows.Forms.Cursor.Position.ToWindowsPoint();
            ClearButtonHilight();

            mainWindowVM.IgnorePenTouch = true;
            mainWindowVM.IgnoreKeyboardShortCut = true;
            window.ClearMouseOver();
            mainWindowVM.PageThumbnailListViewModel.IsEnabled = false;

            Visibility = System.Windows.Visibility.Hidden;
            if (vm.SelectedCaptureSink == ScreenCaptureSinkType.NewPage || vm.SelectedCaptureSink == ScreenCaptureSinkType.CurrentPage)
            {
                if (!window.StartCapture(vm.SelectedCaptureSink == ScreenCaptureSinkType.NewPage))
                {
                    Visibility = System.Windows.Visibility.Visible;
                    mainWindowVM.IgnorePenTouch = false;
                    mainWindowVM.IgnoreKeyboardShortCut = false;
                    mainWindowVM.PageThumbnailListViewModel.IsEnabled = true;
                    return;
                }
            }

            // Subscribes the region handler, records the pushing pen and switches the canvas to
            // region mode.
            window.RegionSelectCanvas.RegionSelected += new DesktopRegionSelectedEventHandler(wnd_DesktopRegionSelected);
            window.RegionSelectCanvas.PenID = this.RegionCaptureButton.PushPenId;
            window.RegionSelectCanvas.SelectionMode = DesktopSelectionMode.Region;
        }

        /// <summary>
        /// Unsubscribes at once, then defers all work to the dispatcher. Inside the queued action,
        /// the finally restores visibility, input flags, cursor drawing and activation on every
        /// path, including cancelled selections and regions that are too small.
        /// </summary>
        private void wnd_DesktopRegionSelected(object sender, DesktopRegionSelectedEventArgs e)
        {
            MainWindow window = Owner as MainWindow;
            MainWindowViewModel mainWindowVM = window.DataContext as MainWindowViewModel;
            ScreenCaptureDialogViewModel vm = this.DataContext as ScreenCaptureDialogViewModel;

            window.RegionSelectCanvas.RegionSelected -= new DesktopRegionSelectedEventHandler(wnd_DesktopRegionSelected);

            this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    try
                    {
                        if (e.IsCanceled)
                            return;

                        // マウスの位置をクリアしないと、終了操作直後のタイミングでスクリーン上の位置にCURSORDRAWING形状が描画されてしまうことがあるため、退避
                        this.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                window.DrawingForm.CursorDrawingForm.EraseCursor(null);
                                window.RemoteCursorForm.EraseCursor(null);
                                System.Threading.Thread.Sleep(500);
                                window.RemoteCursorForm.IsNoDrawingCursor = true;
                            }));

                        // Regions under the minimum in either dimension are rejected. For example,
                        // a 5x20 drag fails on width and shows the error at the region's top-left
                        // corner.
                        if (e.Bounds.Width < MIN_CAPTURE_WIDTH || e.Bounds.Height < MIN_CAPTURE_HEIGHT)
                        {
                            #region DisplayError
                            // The cursor is forced visible while the message box is up, then reset
                            // to the value saved in IsPrevShowCursor.
                            if (mainWindowVM != null)
                                MainWindowViewModel.IsShowCursor = true;

                            // Produces the minimum size text, for example 8x8, for the error
                            // message.
                            string size = string.Format(String.Format("{0}x{1}", MIN_CAPTURE_WIDTH, MIN_CAPTURE_HEIGHT));

                            string errMsg = string.Format(Message.Error.RectangleCaptureFailed_033, size);
                            MessageBox.DisplayPosition = e.Bounds.Location;
                            MessageBox.Show(this.Owner, errMsg, null, MessageBoxButton.OK, MessageBoxImage.Error);

                            if (mainWindowVM != null)
                                MainWindowViewModel.IsShowCursor = MainWindowViewModel.IsPrevShowCursor;
                            return;
                            #endregion
                        }

                        // Page sinks copy the selected rectangle from its screen position into a
                        // bitmap of its size and hand the bitmap to EndCapture.
                        if (vm.SelectedCaptureSink == ScreenCaptureSinkType.NewPage || vm.SelectedCaptureSink == ScreenCaptureSinkType.CurrentPage)
                        {
                            SetVisibility(Visibility.Hidden, true);
                            MessageBox.DisplayPosition = e.Bounds.Location;
                            try
                            {
                                Bitmap bitmap;

                                // 領域選択直後処理
                                bitmap = new Bitmap((int)e.Bounds.Width, (int)e.Bounds.Height);

                                // Capture
                                using (Graphics g = Graphics.FromImage(bitmap))
                                {
                                    if (!PInvokeUtil.DwmIsCompositionEnabled())
                                    {
                                        System.Threading.Thread.Sleep(1000);
                                    }

                                    // Bounds are truncated to integers, so a region at (10.7,
                                    // 20.2) is copied from (10, 20).
                                    CopyFromScreen(g, (int)e.Bounds.X, (int)e.Bounds.Y, 0, 0, bitmap.Size);
                                    window.EndCapture(bitmap);
                                }
                            }
                            catch (Exception) { }
                            finally
                            {
                                SetVisibility(Visibility.Visible, true);
                            }
                        }
                        else if (vm.SelectedCaptureSink == ScreenCaptureSinkType.Clipboard)
                        {
                            // Clipboard sink: failures are swallowed, and the windows are shown
                            // again in finally.
                            SetVisibility(Visibility.Hidden, true);
                            try
                            {
                                using (Bitmap bitmap = new Bitmap((int)e.Bounds.Width, (int)e.Bounds.Height))
                                {
                                    using (Graphics g = Graphics.FromImage(bitmap))
                                    {
                                        CopyFromScreen(g, (int)e.Bounds.X, (int)e.Bounds.Y, 0, 0, bitmap.Size);
                                    }
                                    System.Windows.Forms.Clipboard.SetImage(bitmap);
                                }
                            }
                            catch (Exception) { }
                            finally
                            {
                                SetVisibility(Visibility.Visible, true);
                            }
                        }
                        else if (vm.SelectedCaptureSink == ScreenCaptureSinkType.FileJPEG || vm.SelectedCaptureSink == ScreenCaptureSinkType.FileBMP)
                        {
                            PictureFileFormatType format = PictureFileFormatType.None;
                            switch (vm.SelectedCaptureSink)
                            {
                                case ScreenCaptureSinkType.FileJPEG:
                                    format = PictureFileFormatType.JPEG;
                                    break;
                                case ScreenCaptureSinkType.FileBMP:
                                    format = PictureFileFormatType.BMP;
                                    break;
                                default:
                                    return;
                            }

                            // On page boards the region is mapped into page coordinates and
                            // clipped before it is passed to PictureSaveCommand.
                            if (mainWindowVM.CurrentBoardType != DrawingBoardType.Desktop)
                            {
                                Action beginSaveAction = null;
                                {
                                    SetVisibility(Visibility.Hidden, true);
                                    bool isVisible = false;
                                    Bitmap image = null;
                                    try
                                    {
                                        Rect bounds = e.Bounds;
                                        Rectangle viewport = window.DrawingForm.Viewport;
                                        Size size = window.DrawingForm.Size;
                                        float scale = window.DrawingForm.DrawingScale;
                                        // Shifts the screen region by the viewport offset, then
                                        // clips its right and bottom edges to the page size scaled
                                        // by DrawingScale. Example: viewport (100, 50), region
                                        // (900, 500, 300, 200), size 1000x700 and scale 1.2 give a
                                        // 1200x840 page; the region moves to (1000, 550), its
                                        // width becomes 200 and its height stays 200.
                                        bounds.Offset(new Vector(viewport.X, viewport.Y));
                                        Size pageSize = new Size((int)(size.Width * scale), (int)(size.Height * scale));
                                        if (bounds.X + bounds.Width > pageSize.Width)
                                        {
                                            bounds.Width = pageSize.Width - bounds.X;
                                        }
                                        if (bounds.Y + bounds.Height > pageSize.Height)
                                        {
                                            bounds.Height = pageSize.Height - bounds.Y;
                                        }
                                        // Same visibility callback pattern as in
                                        // ScreenCaptureButton_Click.
                                        if (beginSaveAction == null)
                                            beginSaveAction = new Action(() =>
                                                {
                                                    try
                                                    {
                                                        SetVisibility(Visibility.Visible, true);
                                                        isVisible = true;
                                                    }
                                                    catch (Exception) { }
                                                });
                                        var onBeginSaveImageAction = beginSaveAction;
                                        image = CreateShadeImage();
                                        mainWindowVM.PictureSaveCommand.Execute(new CommandParameterCollection
                                        {
                                            new PenID(),
                                            DrawingMenuPosition.None,
                                            format,
                                            bounds,
                                            false,
                                            true,
                                            onBeginSaveImageAction,
                                            false,
                                            image,
                                            true,
                                        });
                                    }
                                    finally
                                    {
                                        // Shows the windows again if the callback never ran, and
                                        // disposes the shade image when there is one.
                                        if (!isVisible)
                                            SetVisibility(Visibility.Visible, true);

                                        if (image != null)
                                            image.Dispose();
                                    }
                                }
                            }
                            else
                            {
                                // Desktop board: the raw region is copied, and the windows are
                                // visible again before SaveBitmap runs.
                                using (Bitmap bitmap = new Bitmap((int)e.Bounds.Width, (int)e.Bounds.Height))
                                {
                                    SetVisibility(Visibility.Hidden, true);
                                    try
                                    {
                                        using (Graphics g = Graphics.FromImage(bitmap))
                                        {
                                            CopyFromScreen(g, (int)e.Bounds.X, (int)e.Bounds.Y, 0, 0, bitmap.Size);
                                        }
                                    }
                                    finally
                                    {
                                        SetVisibility(Visibility.Visible, true);
                                    }
                                    mainWindowVM.SaveBitmap(bitmap, format);
                                }
                            }
                        }
                    }
                    finally
                    {
                        // Runs on every exit from the queued action, whatever the sink or outcome.
                        this.Visibility = System.Windows.Visibility.Visible;
                        mainWindowVM.PageThumbnailListViewModel.IsEnabled = true;
                        mainWindowVM.IgnorePenTouch = false;
                        mainWindowVM.IgnoreKeyboardShortCut = false;
                        window.RemoteCursorForm.IsNoDrawingCursor = false;
                        this.Activate();

                        if (Environment.OSVersion.IsWindows7())
                        {
                            Dispatcher.BeginInvoke(new Action(() =>
                                {
                                    window.ActivateDrawingForm(false);
                                }));
                        }
                    }
                }));
        }

        /// <summary>
        /// On Windows 7, when either side menu has an open sub-menu and the pointer is outside the
        /// sink combo box, activation passes to the drawing form. Whenever the owner is a
        /// MainWindow, its sub-menu is then closed.
        /// </summary>
        private void ScreenCaptureDialog_Activated(object sender, EventArgs e)
        {
            MainWindow window = Owner as MainWindow;
            if (window != null)
            {
                if (Environment.OSVersion.IsWindows7())
                {
                    if (window._menuL.SubMenuPanel != null || window._menuR.SubMenuPanel != null)
                    {
                        try
                        {
                            // Exceptions from the layout transform are swallowed, and the
                            // activation is skipped.
                            var point = Mouse.GetPosition(this);

                            Rect bounds = VisualTreeHelper.GetDescendantBounds(this.SinkSelectComboBox);
                            bounds = this.SinkSelectComboBox.TransformToAncestor(this).TransformBounds(bounds);
                            if (!bounds.Contains(point))
                            {
                                window.ActivateDrawingForm(true);
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                }

                window.CloseSubMenu();
            }
        }

        private void ScreenCaptureDialog_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var hSysMenu = PInvokeUtil.GetSystemMenu(Win32Window.GetWindowHandle(this), false);
            // EnableMenuItem gets 0 when the dialog becomes enabled and 1 when it is disabled, so
            // that system-menu entry follows IsEnabled.
            uint disabledFlag = (bool)e.NewValue ? 0x0U : 0x1U;
            PInvokeUtil.EnableMenuItem(hSysMenu, 0xF060, disabledFlag); // disable CLOSE
        }

        /// <summary>
        /// Moving the dialog clears hover highlights and closes tooltips on all three capture
        /// buttons.
        /// </summary>
        private void ScreenCaptureDialog_LocationChanged(object sender, EventArgs e)
        {
            var buttons = new ButtonBase[]
            {
                this.ScreenCaptureButton,
                this.WindowCaptureButton,
                this.RegionCaptureButton
            };

            foreach (var button in buttons)
            {
                button.ClearHilight();
                button.CloseToolTip();
            }
        }

        /// <summary>
        /// On Windows 7, the drawing form is reactivated after the sink drop-down closes.
        /// </summary>
        private void SinkSelectComboBox_DropDownClosed(object sender, EventArgs e)
        {
            MainWindow window = Owner as MainWindow;
            if (window != null && Environment.OSVersion.IsWindows7())
            {
                window.ActivateDrawingForm(false);
            }
        }

        /// <summary>
        /// Hides the inherited IsEnabled, and setting it resets the SetEnabled counter to 1 or 0,
        /// discarding any nesting. Code that holds the dialog as a base type reaches the inherited
        /// property and skips this reset.
        /// </summary>
        public bool IsEnabled
        {
            get { return base.IsEnabled; }
            set
            {
                if (value)
                    _enabledRefCount = 1;
                else
                    _enabledRefCount = 0;

                base.IsEnabled = value;
            }
        }

        /// <summary>
        /// Nested enable and disable, where only the count reaching zero changes the window.
        /// Starting at 1, SetEnabled(false) gives 0 and disables; a second false gives -1; a true
        /// then brings it to 0 without enabling; another true sees 0, enables the window and leaves
        /// 1.
        /// </summary>
        public void SetEnabled(bool enabled)
        {
            if (enabled)
            {
                if (_enabledRefCount++ == 0)
                    base.IsEnabled = true;
            }
            else
            {
                if (--_enabledRefCount == 0)
                    base.IsEnabled = false;
            }
        }

        /// <summary>
        /// Tests a screen point in device pixels against three areas: the dialog inflated by 5
        /// units on each side, the open drop-down of the sink combo box, and, while the dialog is
        /// active, the system-menu items.
        /// </summary>
        public bool InRange(Point pos)
        {
            var rect = new Rect() { X = Left - 5, Y = Top - 5, Width = ActualWidth + 10, Height = ActualHeight + 10 };
            double scaleX, scaleY;
            DPIUtil.GetDPIScale(out scaleX, out scaleY);
            // Converts the inflated rectangle to device pixels: Left 100, Top 200 and size 300x150
            // at scale 1.5 give (142.5, 292.5, 465, 240).
            rect.X *= scaleX;
            rect.Y *= scaleY;
            rect.Width *= scaleX;
            rect.Height *= scaleY;

            if (rect.Contains(pos))
                return true;

            // The combo box's drop-down lives in a separate popup, so the dialog rectangle alone
            // does not cover it.
            if (this.SinkSelectComboBox.IsDropDownOpen)
            {
                var popup = this.SinkSelectComboBox.FindVisualChild<System.Windows.Controls.Primitives.Popup>();
                if (popup != null && popup.Child != null)
                {
                    // The popup test runs in the popup child's own coordinates, from its origin to
                    // its DesiredSize.
                    rect = new Rect(popup.Child.DesiredSize);
                    if (rect.Contains(popup.Child.PointFromScreen(pos)))
                        return true;
                }
            }

            // While the dialog is active, a point inside the union of the rectangles
            // GetMenuItemRect reports for each system-menu item also counts as in range.
            if (IsActive)
            {
                var wnd = new Win32Window(this);
                IntPtr hSysMenu = PInvokeUtil.GetSystemMenu(wnd.Handle, false);
                int count = PInvokeUtil.GetMenuItemCount(hSysMenu);

                Rect unionIntRect = Rect.Empty;
                for (int i = 0; i < count; i++)
                {
                    PInvokeUtil.RECT itemRect;
                    PInvokeUtil.GetMenuItemRect(wnd.Handle, hSysMenu, (uint)i, out itemRect);
                    var itemRect2 = new Rect(itemRect.left, itemRect.top, itemRect.right - itemRect.left, itemRect.bottom - itemRect.top);

                    // The first item rectangle seeds the union, and later items widen it.
                    if (unionIntRect.IsEmpty)
                    {
                        unionIntRect = itemRect2;
                    }
                    else
                    {
                        unionIntRect = Rect.Union(unionIntRect, itemRect2);
                    }
                }

                if (unionIntRect.Contains(pos))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Hides or shows this dialog, optionally together with the main window and its recorder,
        /// education and magnifier dialogs. It then pumps the dispatcher so the moves are processed
        /// before the caller copies the screen.
        /// </summary>
        private void SetVisibility(Visibility visibility, bool withMainWindow)
        {
            if (withMainWindow)
            {
                var mainWindow = this.Owner as MainWindow;
                if (mainWindow != null)
                {
                    SetVisibility(mainWindow, visibility);

                    // On Windows XP, with a recorder or education dialog open, the dispatcher is
                    // pumped ten times with 100 ms sleeps, about one second in total.
                    if (Environment.OSVersion.IsWindowsXP())
                    {
                        if (mainWindow.RecorderDialog != null || mainWindow.EducationToolsDialog != null)
                        {
                            for (int i = 0; i < 10; i++)
                            {
                                DispatcherHelper.DoEvents();
                                System.Threading.Thread.Sleep(100);
                            }
                        }
                    }

                    // These two dialogs are shifted by 3000 units instead of having their position
                    // stored in Tag, so each hide must be paired with exactly one show or they
                    // drift away.
                    if (mainWindow.RecorderDialog != null)
                    {
                        mainWindow.RecorderDialog.ClearButtonHilight();
                        if (visibility != System.Windows.Visibility.Visible)
                            mainWindow.RecorderDialog.Top -= 3000.0;
                        else
                            mainWindow.RecorderDialog.Top += 3000.0;
                    }
                    if (mainWindow.EducationToolsDialog != null)
                    {
                        mainWindow.EducationToolsDialog.ClearButtonHilight();
                        if (visibility != System.Windows.Visibility.Visible)
                            mainWindow.EducationToolsDialog.Top -= 3000.0;
                        else
                            mainWindow.EducationToolsDialog.Top += 3000.0;
                    }
                    if (mainWindow.MagnifierDialog != null)
                    {
                        // The magnifier is toggled through its own IsVisible property rather than
                        // moved.
                        mainWindow.MagnifierDialog.IsVisible = (visibility == System.Windows.Visibility.Visible);
                    }
                }
            }

            // This dialog is moved after the main window and its tool dialogs.
            SetVisibility(this, visibility);

            DispatcherHelper.DoEvents();
        }

        /// <summary>
        /// Hiding saves the current Top in Tag and parks the window at -3000. Showing restores Top
        /// from Tag when Tag holds a double and clamps it to at least 0; after two hides in a row,
        /// Tag holds -3000 and the show lands at 0.
        /// </summary>
        private void SetVisibility(Window window, Visibility visibility)
        {
            if (visibility != System.Windows.Visibility.Visible)
            {
                window.Tag = window.Top;
                window.Top = -3000.0;
                return;
            }

            if (window.Tag != null && (window.Tag is double))
            {
                window.Top = (double)window.Tag;
            }
            window.Top = Math.Max(window.Top, 0);
        }

        /// <summary>
        /// Copies the on-screen pixels under a window's rectangle, clipped to the primary screen,
        /// into a new bitmap that the caller must dispose or hand off.
        /// </summary>
        private Bitmap CaptureWindow(IntPtr hwnd)
        {
            PInvokeUtil.RECT rect;
            PInvokeUtil.GetWindowRect(new HandleRef(this, hwnd), out rect);

            Rectangle scrrenBounds = System.Windows.Forms.Screen.PrimaryScreen.Bounds;

            // Each edge of the window rectangle is clipped to the primary screen, so the bitmap
            // size and the copy stay inside that display.
            if (rect.X < scrrenBounds.X)
            {
                rect.X = scrrenBounds.X;
            }
            if (rect.X + rect.Width > scrrenBounds.X + scrrenBounds.Width)
            {
                rect.Width = (scrrenBounds.X + scrrenBounds.Width) - rect.X;
            }
            if (rect.Y < scrrenBounds.Y)
            {
                rect.Y = scrrenBounds.Y;
            }
            if (rect.Y + rect.Height > scrrenBounds.Y + scrrenBounds.Height)
            {
                rect.Height = (scrrenBounds.Y + scrrenBounds.Height) - rect.Y;
            }

            Bitmap bitmap = new Bitmap(rect.Width, rect.Height);
            using (Graphics g = Graphics.FromImage(bitmap))
            {
                // The copy starts at the clipped rectangle's left and top edges, in screen
                // coordinates.
                CopyFromScreen(g, rect.left, rect.top, 0, 0, bitmap.Size);
            }
            return bitmap;
        }

        /// <summary>
        /// Adds the pen to the pressed set of each enabled capture button whose screen rectangle
        /// contains the touch point; it always returns false.
        /// </summary>
        bool OnTouchDown(PenInfo penInfo, PenTouchEventArgs e)
        {
            Rect bounds;

            bounds = this.ScreenCaptureButton.GetRectOnScreen();
            if (bounds.Contains(e.Location.ToWindowsPoint()) && this.ScreenCaptureButton.IsEnabled)
            {
                this.ScreenCaptureButton.AddButtonPressedPenId(e.PenID);
            }
            bounds = this.WindowCaptureButton.GetRectOnScreen();
            if (bounds.Contains(e.Location.ToWindowsPoint()) && this.WindowCaptureButton.IsEnabled)
            {
                this.WindowCaptureButton.AddButtonPressedPenId(e.PenID);
            }
            bounds = this.RegionCaptureButton.GetRectOnScreen();
            if (bounds.Contains(e.Location.ToWindowsPoint()) && this.RegionCaptureButton.IsEnabled)
            {
                this.RegionCaptureButton.AddButtonPressedPenId(e.PenID);
            }

            try
            {
                // The touch position is taken relative to this dialog and compared with the combo
                // box bounds mapped into dialog coordinates.
                var point = e.GetPosition(this);

                Rect bounds2 = VisualTreeHelper.GetDescendantBounds(this.SinkSelectComboBox);
                bounds2 = this.SinkSelectComboBox.TransformToAncestor(this).TransformBounds(bounds2);
                if (!bounds2.Contains(point))
                {
                    // Arms the flag for the next touch-up; a layout exception is swallowed and
                    // leaves the flag unchanged.
                    _touchUpDeavtivate = true;
                }
            }
            catch (Exception)
            {
            }

            return false;
        }

        /// <summary>
        /// Clears this pen's pressed state on all three buttons, and for a mouse its hover state as
        /// well. A pending _touchUpDeavtivate passes activation to the drawing form on Windows 7,
        /// and the flag always ends up false.
        /// </summary>
        bool OnTouchUp(PenInfo penInfo, PenTouchEventArgs e)
        {
            var buttons = new List<ButtonBase>();

            buttons.Add(this.ScreenCaptureButton);
            buttons.Add(this.WindowCaptureButton);
            buttons.Add(this.RegionCaptureButton);

            foreach (var button in buttons)
            {
                button.RemoveButtonPressedPenId(e.PenID);
                // Only mouse pens lose hover on release; pen and touch hover is left for
                // OnTouchMove to clear.
                if (e.PenID.Type == PenIDType.Mouse)
                {
                    button.RemoveMouseOverPenId(e.PenID);
                }
            }
            if (_touchUpDeavtivate)
            {
                if (Environment.OSVersion.IsWindows7())
                {
                    var window = this.Owner as MainWindow;
                    if (window != null)
                    {
                        window.ActivateDrawingForm(true);
                    }
                }
                _touchUpDeavtivate = false;
            }

            return false;
        }

        /// <summary>
        /// Updates the three buttons' hover state for this pen. If the point lies over the dialog,
        /// it also clears hover on any visible main-window menu or tab that claims the point, and
        /// returns true only when at least one was cleared.
        /// </summary>
        bool OnTouchMove(PenInfo penInfo, PenTouchEventArgs e)
        {
            bool ret = false;

            Rect bounds;

            bounds = this.ScreenCaptureButton.GetRectOnScreen();
            if (bounds.Contains(e.Location.ToWindowsPoint()) && this.ScreenCaptureButton.IsEnabled)
            {
                this.ScreenCaptureButton.AddMouseOverPenId(e.PenID);
            }
            else
            {
                this.ScreenCaptureButton.RemoveMouseOverPenId(e.PenID);
            }

            bounds = this.WindowCaptureButton.GetRectOnScreen();
            if (bounds.Contains(e.Location.ToWindowsPoint()) && this.WindowCaptureButton.IsEnabled)
            {
                this.WindowCaptureButton.AddMouseOverPenId(e.PenID);
            }
            else
            {
                this.WindowCaptureButton.RemoveMouseOverPenId(e.PenID);
            }

            bounds = this.RegionCaptureButton.GetRectOnScreen();
            if (bounds.Contains(e.Location.ToWindowsPoint()) && this.RegionCaptureButton.IsEnabled)
            {
                this.RegionCaptureButton.AddMouseOverPenId(e.PenID);
            }
            else
            {
                this.RegionCaptureButton.RemoveMouseOverPenId(e.PenID);
            }

            MainWindow window = this.Owner as MainWindow;
            if (window != null)
            {
                var myBounds = new Rect(this.Left, this.Top, this.ActualWidth, this.ActualHeight);
                // The button tests above use the raw location, while the dialog and menu tests
                // divide it by the DPI scale first.
                var point = e.Location.ToWindowsPoint();
                double scaleX, scaleY;
                DPIUtil.GetDPIScale(out scaleX, out scaleY);
                point.X /= scaleX;
                point.Y /= scaleY;
                if (myBounds.Contains(point))
                {
                    if (window._menuL.IsVisible && window._menuL.InRange(point))
                    {
                        window._menuL.ClearMouseOver(e.PenID);
                        ret = true;
                    }
                    if (window._menuTabL.IsVisible && window._menuTabL.InRange(point))
                    {
                        window._menuTabL.ClearMouseOver(e.PenID);
                        ret = true;
                    }
                    if (window._menuR.IsVisible && window._menuR.InRange(point))
                    {
                        window._menuR.ClearMouseOver(e.PenID);
                        ret = true;
                    }
                    if (window._menuTabR.IsVisible && window._menuTabR.InRange(point))
                    {
                        window._menuTabR.ClearMouseOver(e.PenID);
                        ret = true;
                    }
                    if (window._menuDesktop.IsVisible && window._menuDesktop.InRange(point))
                    {
                        window._menuDesktop.ClearMouseOver(e.PenID);
                        ret = true;
                    }
                    if (window._menuTabDesktop.IsVisible && window._menuTabDesktop.InRange(point))
                    {
                        window._menuTabDesktop.ClearMouseOver(e.PenID);
                        ret = true;
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Called before each capture starts, to remove the highlight from all three capture
        /// buttons.
        /// </summary>
        internal void ClearButtonHilight()
        {
            this.ScreenCaptureButton.ClearHilight();
            this.WindowCaptureButton.ClearHilight();
            this.RegionCaptureButton.ClearHilight();
        }

        /// <summary>
        /// Both overloads copy from the desktop window's DC, so source coordinates are screen
        /// coordinates.
        /// </summary>
        private void CopyFromScreen(Graphics g, System.Drawing.Point upperLeftSource, System.Drawing.Point upperLeftDestination, Size blockRegionSize)
        {
            CopyFromScreen(g, upperLeftSource.X, upperLeftSource.Y, upperLeftDestination.X, upperLeftDestination.Y, blockRegionSize);
        }

        private void CopyFromScreen(Graphics g, int sourceX, int sourceY, int destinationX, int destinationY, Size blockRegionSize)
        {
            CopyFromWindow(PInvokeUtil.GetDesktopWindow(), g, sourceX, sourceY, destinationX, destinationY, blockRegionSize);
        }

        /// <summary>
        /// BitBlt from the window's DC into the Graphics object's DC with SRCCOPY and CAPTUREBLT,
        /// which also picks up layered windows. Both DCs are released in finally, and the Graphics
        /// cannot be drawn on between GetHdc and ReleaseHdc.
        /// </summary>
        private void CopyFromWindow(IntPtr hwnd, Graphics g, int sourceX, int sourceY, int destinationX, int destinationY, Size blockRegionSize)
        {
            IntPtr srcHdc = IntPtr.Zero;
            IntPtr dstHdc = IntPtr.Zero;
            try
            {
                srcHdc = PInvokeUtil.GetDC(hwnd);
                dstHdc = g.GetHdc();
                PInvokeUtil.BitBlt(dstHdc, destinationX, destinationY, blockRegionSize.Width, blockRegionSize.Height,
                                   srcHdc, sourceX, sourceY, PInvokeUtil.TernaryRasterOperations.SRCCOPY | PInvokeUtil.TernaryRasterOperations.CAPTUREBLT);
            }
            finally
            {
                PInvokeUtil.ReleaseDC(hwnd, srcHdc);
                g.ReleaseHdc(dstHdc);
            }
        }

        /// <summary>
        /// Builds a display-sized mask of the shade or spotlight overlay for PictureSaveCommand. It
        /// returns null without a MainWindow owner or when neither overlay is open, and the screen
        /// shade wins when both are open.
        /// </summary>
        private Bitmap CreateShadeImage()
        {
            MainWindow window = this.Owner as MainWindow;
            if (window == null)
                return null;

            if (window.ScreenShadeDialog == null && window.SpotLightDialog == null)
                return null;

            // Pure yellow is the key color: the shade branch clears the whole mask to it, and the
            // spotlight branch passes it to CreateGdiplusBitmap and paints the spot ellipse with
            // it.
            Color keyColor = Color.FromArgb(0xff, 0xff, 0x00);

            // Sized to ApplicationModel's target display, which is a different source from the
            // primary screen used by the capture methods.
            var displayRect = ApplicationModel.TargetDisplay.Bounds;
            Bitmap bitmap = new Bitmap(displayRect.Width, displayRect.Height);
            using (Graphics g = Graphics.FromImage(bitmap))
            {
                if (window.ScreenShadeDialog != null)
                {
                    g.Clear(keyColor);

                    IntPtr hWnd = Win32Window.GetWindowHandle(window.ScreenShadeDialog);
                    PInvokeUtil.RECT bounds;
                    PInvokeUtil.GetWindowRect(new HandleRef(this, hWnd), out bounds);
                    Rectangle rect = new Rectangle(bounds.left, bounds.top, bounds.Width, bounds.Height);
                    // Copies the shade window's own DC, from its origin, to the window's screen
                    // position inside the mask.
                    CopyFromWindow(hWnd, g, 0, 0, rect.X, rect.Y, rect.Size);
                }
                else if (window.SpotLightDialog != null)
                {
                    using (Bitmap filledBitmap = window.SpotLightDialog.CreateGdiplusBitmap(keyColor.ToMediaColor()))
                    {
                        g.DrawImage(filledBitmap, 0, 0);
                    }

                    using (SolidBrush brush = new SolidBrush(keyColor))
                    {
                        double scaleX, scaleY;
                        DPIUtil.GetDPIScale(out scaleX, out scaleY);

                        // SpotLightBounds is multiplied by the DPI scale before filling; at 1.25,
                        // an ellipse at (80, 40) sized 200x120 becomes (100, 50) sized 250x150.
                        Rect rect = window.SpotLightDialog.SpotLightBounds;
                        rect.X *= scaleX;
                        rect.Y *= scaleY;
                        rect.Width *= scaleX;
                        rect.Height *= scaleY;
                        g.FillEllipse(brush, rect.ToRectangle());
                    }
                }
            }
            // The caller owns the returned bitmap and must dispose it.
            return bitmap;
        }
    }
}
