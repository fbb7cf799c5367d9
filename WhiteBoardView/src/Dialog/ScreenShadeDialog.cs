/*
 * Shows a movable, resizable shade window owned by the main window, which starts out covering the
 * whole target display and is dragged by pen, touch or mouse. A touch-down from the pen touch
 * monitor starts a drag: it records the pen, its start point, the handle under it and a snapshot
 * of _curBounds. A left click on a handle posts a non-client button-down, so Windows runs its own
 * move or size loop, and WM_MOVING/WM_SIZING then replace the proposed rectangle with
 * GetTransformedBounds' result converted by SetWindowRect. When _isWindows8 is set, touch moves
 * skip that loop and place the window directly. _curBounds, in device-independent units, is the
 * shared target: size changes outside a drag or display change snap back to it, and resolution
 * changes scale it. A 100 ms timer keeps the owner's submenus and tool dialogs stacked relative to
 * this window.
 */
#pragma warning disable 1591
using System;
using System.Windows;
using System.Windows.Controls;
using WpfApplicationFramework;
using WpfApplicationFramework.View;

namespace WhiteBoard.View.Dialog {
    
    
    /// <summary>
    /// ScreenShadeDialog
    /// </summary>
    internal partial class ScreenShadeDialog : global::WpfApplicationFramework.View.ViewWindowBase, WhiteBoard.Model.Service.Input.IPenTouchEventListener {
        
        /// <summary>
        /// Lower size limit in device-independent units, applied by MinWidth, by the resize clamps
        /// in GetTransformedBounds and ChangeWindowBounds, and (against pixel values) in
        /// SetWindowRect.
        /// </summary>
        internal const int MIN_WIDTH = 240;
        
        internal const int MIN_HEIGHT = 240;

		private System.Collections.Generic.Dictionary<System.Windows.FrameworkElement, System.Windows.Input.Cursor> _cursorDict = new System.Collections.Generic.Dictionary<System.Windows.FrameworkElement, System.Windows.Input.Cursor>();
        /// <summary>
        /// Buttons whose hover and pressed state is driven by pen IDs in the touch handlers; the
        /// list is fixed in the constructor.
        /// </summary>
        private readonly System.Collections.Generic.List<ButtonBase> _buttons;
        /// <summary>
        /// Screen position where the dragging pen went down; set together with _dragCurPos,
        /// _initialBounds, _dragPenId and _dragMode in OnTouchDown, and cleared together in
        /// OnTouchUp.
        /// </summary>
        private System.Nullable<System.Windows.Point> _dragStartPos;
        /// <summary>
        /// Latest position of the dragging pen; GetTransformedBounds divides both positions by the
        /// DPI scale, so they are held in screen pixels.
        /// </summary>
        private System.Nullable<System.Windows.Point> _dragCurPos;
        /// <summary>
        /// Null means no drag is in progress. None means a touch drag (when _isWindows8 is set)
        /// that did not start on a handle grid, so it neither moves nor resizes the window.
        /// </summary>
        private System.Nullable<WhiteBoard.View.DrawingObject.SelectionHandleType> _dragMode;
        private System.Nullable<WhiteBoard.Model.Service.Input.PenID> _dragPenId;
        /// <summary>
        /// Copy of _curBounds taken at drag start; every drag step is computed from this snapshot
        /// plus the total pen offset, not added up step by step.
        /// </summary>
        private System.Nullable<System.Windows.Rect> _initialBounds;
        /// <summary>
        /// Authoritative window rectangle in device-independent units. SizeChanged snaps the window
        /// back to it, and drag and display-change code replace it.
        /// </summary>
        private System.Windows.Rect _curBounds;
        private System.Windows.Threading.DispatcherTimer _timer;
        /// <summary>
        /// Display size in pixels last applied by OnDisplayChange; a new size is compared against
        /// it to decide whether to rescale the window.
        /// </summary>
        private System.Drawing.Rectangle _curScreenBounds;
        /// <summary>
        /// True only while OnDisplayChange runs, so the SizeChanged handler does not undo the
        /// rescaled bounds it sets.
        /// </summary>
        private bool _isOnDisplayChanging;
        /// <summary>
        /// Reference count for SetEnabled; starts at 1 to match an enabled window.
        /// </summary>
        private int _enabledRefCount = 1;
        /// <summary>
        /// Set on every touch-down so the next touch-up runs the Windows 7 reactivation of the
        /// drawing form once.
        /// </summary>
        private bool _touchUpDeavtivate;
        private readonly bool _isWindows8 = (global::WpfApplicationFramework.OperatingSystemExtensions.IsWindows8(global::System.Environment.OSVersion));

        public ScreenShadeDialog(MainWindow window) {
            // Owner is set before InitializeComponent; later handlers cast it to MainWindow to
            // reach menus, dialogs and the close request.
            Owner = (System.Windows.Window)window;
            this.InitializeComponent();
            this.MinWidth = MIN_WIDTH;
            this.MinHeight = MIN_HEIGHT;
            this.ResizeMode = System.Windows.ResizeMode.CanResize;
            _buttons = new System.Collections.Generic.List<ButtonBase>(new ButtonBase[] {
                        LeftButton,
                        RightButton,
                        TopButton,
                        BottomButton,
                        CloseButton,
                        CloseButton2});
            // Seeds the display size that OnDisplayChange compares against, taken from the primary
            // display.
            _curScreenBounds = WpfApplicationFramework.View.Utility.DisplayUtil.GetPrimaryDisplay().Bounds;
        }

        protected override void OnSourceInitialized(System.EventArgs e)
        {
            base.OnSourceInitialized(e);
            // Hooks this window's message procedure so the WndProc override below receives its
            // messages.
            this.HookWndProc(true);
            var hWnd = GetWindowHandle();
            var style = (uint)WhiteBoard.Model.Utility.PInvokeUtil.GetWindowLong(hWnd, -16 /* GWL_STYLE */);
            // Clears the maximize-box bit in the window style, so the window cannot be maximized
            // from the system menu or caption.
            style = style & ~0x00010000u /* WS_MAXIMIZEBOX */;
            WhiteBoard.Model.Utility.PInvokeUtil.SetWindowLong(hWnd, -16 /* GWL_STYLE */, (System.Int32)style);
        }

        protected override void OnLoaded(object sender, System.Windows.RoutedEventArgs e) {
            base.OnLoaded(sender, e);

            // Disables the framework's toggle touch effect for this window.
            this.EnableToggleTouchEffect(false);
            try {
                // Without desktop composition, rendering falls back to software; any exception
                // from the query is swallowed and the render mode stays as it is.
                if (!WhiteBoard.Model.Utility.PInvokeUtil.DwmIsCompositionEnabled()) {
                    this.RenderMode = System.Windows.Interop.RenderMode.SoftwareOnly;
                }
            }
            catch (global::System.Exception) {
            }

            // Registers this window with the pen touch monitor so it receives the
            // TouchDown/TouchUp/TouchMove callbacks; OnClosed unregisters it with the same service
            // name.
            var pmon = WpfApplicationFramework.Service.ServiceProvider.Default.GetService<WhiteBoard.Model.Service.Input.IPenTouchMonitor>("WhiteBoard.Model.Service.PenTouchMonitor");
            if (pmon != null) {
                pmon.RegsterTouchWindow(new WpfApplicationFramework.View.Helper.Win32Window(this), false);
            }

            double scaleX, scaleY;
            // The target display bounds are in pixels, while Left/Top/Width/Height are in
            // device-independent units. For example, a 1920x1080 display at scale 1.5 becomes a
            // 1280x720 window at the scaled origin.
            WpfApplicationFramework.View.Utility.DPIUtil.GetDPIScale(out scaleX, out scaleY);

            _curBounds = WhiteBoard.Model.Application.ApplicationModel.TargetDisplay
                .Bounds.ToRect();
            _curBounds.X /= scaleX;
            _curBounds.Y /= scaleY;
            _curBounds.Width /= scaleX;
            _curBounds.Height /= scaleY;
            this.Left = _curBounds.X;
            this.Top = _curBounds.Y;
            this.Width = _curBounds.Width;
            this.Height = _curBounds.Height;

            // When the OS check reports Windows 7, the owner's drawing form is deactivated.
            // BeginInvoke defers this until the current load processing has finished; OnTouchUp
            // later reactivates it.
            if (WpfApplicationFramework.OperatingSystemExtensions.IsWindows7(global::System.Environment.OSVersion)) {
                var mainWindow = this.Owner as MainWindow;
                if (mainWindow != null) {
                    this.Dispatcher.BeginInvoke(new global::System.Action(() => {
                        mainWindow.ActivateDrawingForm(false);
                    }));
                }
            }

            // This constructor overload starts the timer at once. Every 100 ms, at Background
            // priority, it re-stacks the owner's submenu panels relative to this window.
            _timer = new global::System.Windows.Threading.DispatcherTimer(
                TimeSpan.FromMilliseconds(100),
                 System.Windows.Threading.DispatcherPriority.Background,
                (s, ev) => {
                    var m = (this.Owner as MainWindow);
                    if (m != null) {
                        this.SetZOrder(m._menuL.SubMenuPanel);
                        this.SetZOrder(m._menuR.SubMenuPanel);
                        this.SetZOrder(m._menuDesktop.SubMenuPanel);
                        // Walks upward through the windows stacked above this one, using
                        // GW_HWNDPREV from each handle in turn. Any of the three owner dialogs
                        // found there is re-stacked relative to this window.
                        var hWnd = WhiteBoard.Model.Utility.PInvokeUtil.GetWindow(
                            WpfApplicationFramework.View.Helper.Win32Window.GetWindowHandle(this),
                            WhiteBoard.Model.Utility.PInvokeUtil.GetWindow_Cmd.GW_HWNDPREV);
                        var hWnd_CaptureDialog = WpfApplicationFramework.View.Helper.Win32Window.GetWindowHandle(m.CaptureDialog);
                        var hWnd_RecorderDialog = WpfApplicationFramework.View.Helper.Win32Window.GetWindowHandle(m.RecorderDialog);
                        var hWnd_EducationToolsDialog = WpfApplicationFramework.View.Helper.Win32Window.GetWindowHandle(m.EducationToolsDialog);
                        while (hWnd != IntPtr.Zero) {
                            if (hWnd == hWnd_CaptureDialog)
                                this.SetZOrder(m.CaptureDialog);
                            else if (hWnd == hWnd_RecorderDialog)
                                this.SetZOrder(m.RecorderDialog);
                            else if (hWnd == hWnd_EducationToolsDialog)
                                this.SetZOrder(m.EducationToolsDialog);
                            // The walk continues from the current handle until no window is left
                            // above it.
                            hWnd = WhiteBoard.Model.Utility.PInvokeUtil.GetWindow(hWnd, WhiteBoard.Model.Utility.PInvokeUtil.GetWindow_Cmd.GW_HWNDPREV);
                        }
                    }
                }, this.Dispatcher);
        }
        protected override void OnUnloaded(object sender, RoutedEventArgs e) {
            // Stops the z-order timer so it no longer runs once the window has left the tree.
            if (_timer != null) {
                _timer.Stop();
                _timer = null;
            }

            var parent = this.Owner as MainWindow;
            if (parent != null) {
                // Lets the owner run its own close logic for this dialog; CloseButton_Click takes
                // the same path.
                parent.CloseScreenShadeDialog();
            }
        }

        protected override void OnClosed(EventArgs e)
        {
            var pmon = WpfApplicationFramework.Service.ServiceProvider.Default.GetService<WhiteBoard.Model.Service.Input.IPenTouchMonitor>("WhiteBoard.Model.Service.PenTouchMonitor");
            if (pmon != null) {
                // Pairs with the registration in OnLoaded, so the monitor stops routing pen events
                // to this window.
                pmon.UnregsterTouchWindow(new WpfApplicationFramework.View.Helper.Win32Window(this));
            }

            base.OnClosed(e);
        }

        protected override IntPtr WndProc(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled) {
            // Every system key-down returns here without reaching the base procedure. Alt+F4 is
            // also marked handled, so the shade cannot be closed that way.
            if (msg == (int)WhiteBoard.Model.Utility.PInvokeUtil.WindowsMessage.WM_SYSKEYDOWN) {
                if (wParam.ToInt32() == 0x73 /* VK_F4 */) {
                    handled = true;
                }

                return IntPtr.Zero;
            }

            // lParam points to the RECT Windows proposes in screen pixels. Overwriting it through
            // StructureToPtr makes Windows use the returned rectangle instead.
            if (msg == (int)WhiteBoard.Model.Utility.PInvokeUtil.WindowsMessage.WM_SIZING || msg == (int)WhiteBoard.Model.Utility.PInvokeUtil.WindowsMessage.WM_MOVING) {
                // A pen drag is in progress. For WM_MOVING the recorded _dragMode is used; for
                // WM_SIZING the edge code in wParam picks the matching handle type.
                if (_dragStartPos.HasValue && _dragCurPos.HasValue) {
                    var rc = (WhiteBoard.Model.Utility.PInvokeUtil.RECT)System.Runtime.InteropServices.Marshal.PtrToStructure(lParam, typeof(WhiteBoard.Model.Utility.PInvokeUtil.RECT));

                    // Read before the null check on _dragMode; OnTouchDown sets it together with
                    // the two positions tested above.
                    var dragMode = _dragMode.Value;
                    if (msg == (int)WhiteBoard.Model.Utility.PInvokeUtil.WindowsMessage.WM_SIZING) {
                        switch ((WhiteBoard.Model.Utility.PInvokeUtil.Sizing)wParam.ToInt32()) {
                        case WhiteBoard.Model.Utility.PInvokeUtil.Sizing.WMSZ_LEFT:
                            dragMode = WhiteBoard.View.DrawingObject.SelectionHandleType.ResizeCenterLeft;
                            break;
                        case WhiteBoard.Model.Utility.PInvokeUtil.Sizing.WMSZ_RIGHT:
                            dragMode = WhiteBoard.View.DrawingObject.SelectionHandleType.ResizeCenterRight;
                            break;
                        case WhiteBoard.Model.Utility.PInvokeUtil.Sizing.WMSZ_TOP:
                            dragMode = WhiteBoard.View.DrawingObject.SelectionHandleType.ResizeTopCenter;
                            break;
                        case WhiteBoard.Model.Utility.PInvokeUtil.Sizing.WMSZ_TOPLEFT:
                            dragMode = WhiteBoard.View.DrawingObject.SelectionHandleType.ResizeTopLeft;
                            break;
                        case WhiteBoard.Model.Utility.PInvokeUtil.Sizing.WMSZ_TOPRIGHT:
                            dragMode = WhiteBoard.View.DrawingObject.SelectionHandleType.ResizeTopRight;
                            break;
                        case WhiteBoard.Model.Utility.PInvokeUtil.Sizing.WMSZ_BOTTOM:
                            dragMode = WhiteBoard.View.DrawingObject.SelectionHandleType.ResizeBottomCenter;
                            break;
                        case WhiteBoard.Model.Utility.PInvokeUtil.Sizing.WMSZ_BOTTOMLEFT:
                            dragMode = WhiteBoard.View.DrawingObject.SelectionHandleType.ResizeBottomLeft;
                            break;
                        case WhiteBoard.Model.Utility.PInvokeUtil.Sizing.WMSZ_BOTTOMRIGHT:
                            dragMode = WhiteBoard.View.DrawingObject.SelectionHandleType.ResizeBottomRight;
                            break;
                        default:
                            dragMode = WhiteBoard.View.DrawingObject.SelectionHandleType.None;
                            break;
                        }
                    }

                    // None (touch away from a handle, or an unknown edge) leaves the proposed RECT
                    // untouched.
                    if (dragMode != WhiteBoard.View.DrawingObject.SelectionHandleType.None) {
                        // Recomputes _curBounds from the total pen offset, then writes it into the
                        // RECT while keeping the edges opposite the dragged handle.
                        _curBounds = this.GetTransformedBounds(_dragStartPos.Value, _dragCurPos.Value, _initialBounds.Value, dragMode);
                        SetWindowRect(dragMode, ref rc, _curBounds);

                        System.Runtime.InteropServices.Marshal.StructureToPtr(rc, lParam, false);
                    }
                }
                else if (!_dragMode.HasValue) {
                    var rc = (WhiteBoard.Model.Utility.PInvokeUtil.RECT)System.Runtime.InteropServices.Marshal.PtrToStructure(lParam, typeof(WhiteBoard.Model.Utility.PInvokeUtil.RECT));
                    SetWindowRect(WhiteBoard.View.DrawingObject.SelectionHandleType.Move, ref rc, _curBounds);

                    System.Runtime.InteropServices.Marshal.StructureToPtr(rc, lParam, false);
                }
            }
            else if (msg == 0x0201 /* WM_LBUTTONDOWN */) {
                // A disabled window returns without marking the message handled and without
                // calling the base procedure.
                if (!this.IsEnabled)
                    return IntPtr.Zero;

                double scaleX, scaleY;
                WpfApplicationFramework.View.Utility.DPIUtil.GetDPIScale(out scaleX, out scaleY);

                // lParam holds client-area pixel coordinates, x in the low word and y in the high
                // word. They are converted to device-independent units and truncated, e.g. (300,
                // 150) at scale 1.5 becomes (200, 100), before hit-testing the visual tree.
                var ptMouse = new System.Windows.Point(lParam.ToInt32() & 0xffff, (lParam.ToInt32() >> 16) & 0xffff);
                ptMouse.X = (int)(ptMouse.X / scaleX);
                ptMouse.Y = (int)(ptMouse.Y / scaleY);
                var hitTest = WpfApplicationFramework.View.VisualExtensions.HitTest(this, ptMouse);
                global::System.Windows.Controls.Grid grid = hitTest as global::System.Windows.Controls.Grid;
                if (grid == null) {
                    grid = hitTest.FindVisualAncestor<global::System.Windows.Controls.Grid>();
                }
                // Only a Grid, or a Grid ancestor of the hit element, whose Tag is a
                // SelectionHandleType acts as a move or resize handle; clicks elsewhere pass on to
                // the base procedure.
                if (grid != null && grid.Tag != null && grid.Tag is WhiteBoard.View.DrawingObject.SelectionHandleType) {
                    var dragMode = (WhiteBoard.View.DrawingObject.SelectionHandleType)grid.Tag;

                    // Maps the handle type to the non-client hit-test code that WM_NCLBUTTONDOWN
                    // carries. An unlisted handle type leaves nc null and nothing is posted.
                    int? nc = null;
                    switch (dragMode) {
                    case WhiteBoard.View.DrawingObject.SelectionHandleType.Move: nc = 2; break; // HTCAPTION
                    case WhiteBoard.View.DrawingObject.SelectionHandleType.ResizeCenterLeft: nc = 10; break;
                    case WhiteBoard.View.DrawingObject.SelectionHandleType.ResizeCenterRight: nc = 11; break;
                    case WhiteBoard.View.DrawingObject.SelectionHandleType.ResizeTopCenter: nc = 12; break;
                    case WhiteBoard.View.DrawingObject.SelectionHandleType.ResizeBottomCenter: nc = 15; break;
                    case WhiteBoard.View.DrawingObject.SelectionHandleType.ResizeTopLeft: nc = 13; break;
                    case WhiteBoard.View.DrawingObject.SelectionHandleType.ResizeTopRight: nc = 14; break;
                    case WhiteBoard.View.DrawingObject.SelectionHandleType.ResizeBottomLeft: nc = 16; break;
                    case WhiteBoard.View.DrawingObject.SelectionHandleType.ResizeBottomRight: nc = 17; break;
                    }

                    // When _isWindows8 is set and the recorded drag pen is not a mouse, moves are
                    // not handed to the system. OnTouchMove moves the window itself for that case.
                    if (_isWindows8 && _dragPenId.HasValue) {
                        if (!_dragPenId.Value.IsMouse && dragMode == WhiteBoard.View.DrawingObject.SelectionHandleType.Move) {
                            nc = null;
                        }
                    }
                    if (nc.HasValue) {
                        // Posting the non-client button-down makes Windows start its modal move or
                        // size loop, which then sends the WM_MOVING/WM_SIZING messages handled
                        // above.
                        WhiteBoard.Model.Utility.PInvokeUtil.PostMessage(new System.Runtime.InteropServices.HandleRef(this, this.GetWindowHandle()), 0xa1/* WM_NCLBUTTONDOWN */, (IntPtr)nc.Value, lParam);
                        handled = true;
                    }
                }
            }
            else if (msg == 0x00A3 /* WM_NCLBUTTONDBLCLK */) {
                // Swallows double-clicks on the non-client area, so a double-click on the
                // caption-like move handle does not maximize or restore the window.
                handled = true;
                return IntPtr.Zero;
            }
            else if (msg == (int)WhiteBoard.Model.Utility.PInvokeUtil.WindowsMessage.WM_NCHITTEST) {
                // Takes the default hit-test result and returns it only when the point lies within
                // the client rectangle grown by half the frame size; outside that band the result
                // becomes zero.
                var result = WhiteBoard.Model.Utility.PInvokeUtil.DefWindowProc(hWnd, msg, wParam, lParam);
                handled = true;

                // The coordinates are cast through short so negative screen coordinates, such as
                // those on a monitor left of the primary one, keep their sign.
                var pt = new System.Windows.Point((short)(lParam.ToInt64() & 0xffff), (short)((lParam.ToInt64() >> 16) & 0xffff));
                var hWnd2 = this.GetWindowHandle();
                WhiteBoard.Model.Utility.PInvokeUtil.POINT pos;
                // ClientToScreen and OffsetRect move the client rectangle into screen coordinates,
                // so it can be compared with the screen point from lParam.
                WhiteBoard.Model.Utility.PInvokeUtil.ClientToScreen(hWnd2, out pos);
                WhiteBoard.Model.Utility.PInvokeUtil.RECT rect;
                WhiteBoard.Model.Utility.PInvokeUtil.GetClientRect(new System.Runtime.InteropServices.HandleRef(this, hWnd2), out rect);
                WhiteBoard.Model.Utility.PInvokeUtil.OffsetRect(ref rect, pos.X, pos.Y);
                // Half the sizing-frame thickness on each side, so a thin border just outside the
                // client area still reports a hit.
                var cx = WhiteBoard.Model.Utility.PInvokeUtil.GetSystemMetrics(WhiteBoard.Model.Utility.PInvokeUtil.SystemMetric.SM_CXFRAME) / 2;
                var cy = WhiteBoard.Model.Utility.PInvokeUtil.GetSystemMetrics(WhiteBoard.Model.Utility.PInvokeUtil.SystemMetric.SM_CYFRAME) / 2;
                WhiteBoard.Model.Utility.PInvokeUtil.InflateRect(ref rect, cx, cy);
                var clientRect = new System.Windows.Rect(rect.X, rect.Y, rect.Width, rect.Height);
                if (!clientRect.Contains(pt))
                {
                    result = IntPtr.Zero;
                }

                return result;
            }
            return base.WndProc(hWnd, msg, wParam, lParam, ref handled);
        }

        protected override void OnDisplayChange(System.Drawing.Size newSize, int bpp)
        {
            _isOnDisplayChanging = true;
            try {
                // Reacts only when the display size actually changes; the origin is kept from the
                // previous display bounds.
                if (newSize != _curScreenBounds.Size) {
                    var oldBounds = _curScreenBounds;
                    var newBounds = new System.Drawing.Rectangle(_curScreenBounds.Location, newSize);
                    // Rescales the window from the old size to the new one. Any exception is
                    // swallowed and the stored display size is then left unchanged.
                    this.ChangeWindowBounds(newBounds, oldBounds);
					_curScreenBounds = newBounds;
				}
			}
			catch (System.Exception) {
			}
            finally {
                _isOnDisplayChanging = false;
            }
        }

        private void ScreenShadeDialog_SizeChanged(object sender, System.Windows.SizeChangedEventArgs e) {
            // Outside a display change and a pen drag, any size change snaps the window back to
            // _curBounds. That keeps layout or system resizes from drifting away from the tracked
            // rectangle.
            if (!_isOnDisplayChanging && !_dragPenId.HasValue) {
                this.Left = _curBounds.Left;
                this.Top = _curBounds.Top;
                this.Width = _curBounds.Width;
                this.Height = _curBounds.Height;
            }

            // Each close button is centred horizontally under its side button, 20 units below it,
            // in the shade window's own coordinates.
            var bounds = System.Windows.Media.VisualTreeHelper.GetDescendantBounds(this.LeftButton);
            bounds = this.LeftButton.TransformToAncestor(this).TransformBounds(bounds);
            System.Windows.Controls.Canvas.SetLeft(this.CloseButton, bounds.Left - (this.CloseButton.Width - bounds.Width) / 2);
            System.Windows.Controls.Canvas.SetTop(this.CloseButton, bounds.Bottom + 20);

            bounds = System.Windows.Media.VisualTreeHelper.GetDescendantBounds(this.RightButton);
            bounds = this.RightButton.TransformToAncestor(this).TransformBounds(bounds);
            System.Windows.Controls.Canvas.SetLeft(this.CloseButton2, bounds.Left - (this.CloseButton2.Width - bounds.Width) / 2);
            System.Windows.Controls.Canvas.SetTop(this.CloseButton2, bounds.Bottom + 20);
        }

        private void CloseButton_Click(object sender, System.Windows.RoutedEventArgs e) {
            var parent = (this.Owner as MainWindow);
            parent.CloseScreenShadeDialog();
        }

        /// <summary>
        /// Each listener entry requires a MainWindow sender, looks up the pen from its view model
        /// and forwards to the private handler. A different sender or any exception returns false.
        /// </summary>
        bool WhiteBoard.Model.Service.Input.IPenTouchEventListener.TouchDown(object sender, WhiteBoard.Model.Service.Input.PenTouchEventArgs e) {
            try {
                var window = sender as MainWindow;
                if (window == null)
                    return false;
                var penInfo = ((MainWindowViewModel)window.DataContext).Pens.GetPen(e.PenID);
                return this.OnTouchDown(penInfo, e);
            }
            catch (Exception) {
                return false;
            }
        }
        bool WhiteBoard.Model.Service.Input.IPenTouchEventListener.TouchUp(object sender, WhiteBoard.Model.Service.Input.PenTouchEventArgs e) {
            try {
                var window = sender as MainWindow;
                if (window == null)
                    return false;
                var penInfo = ((MainWindowViewModel)window.DataContext).Pens.GetPen(e.PenID);
                return this.OnTouchUp(penInfo, e);
            }
            catch (Exception) {
                return false;
            }
        }
        bool WhiteBoard.Model.Service.Input.IPenTouchEventListener.TouchMove(object sender, WhiteBoard.Model.Service.Input.PenTouchEventArgs e) {
            try {
                var window = sender as MainWindow;
                if (window == null)
                    return false;
                var penInfo = ((MainWindowViewModel)window.DataContext).Pens.GetPen(e.PenID);
                return this.OnTouchMove(penInfo, e);
            }
            catch (Exception) {
                return false;
            }
        }

        /// <summary>
        /// True from a touch-down until the dragging pen lifts, including a touch drag whose mode
        /// is None.
        /// </summary>
        public bool IsDragging {
            get {
                return _dragMode.HasValue;
            }
        }

        /// <summary>
        /// Hides the base property. A direct assignment resets the SetEnabled reference count to 1
        /// (enabled) or 0 (disabled), discarding any nesting.
        /// </summary>
        public new bool IsEnabled {
            get {
                return base.IsEnabled;
            }
            set {
                if (value)
                    _enabledRefCount = 1;
                else
                    _enabledRefCount = 0;
                base.IsEnabled = value;
            }
        }

        /// <summary>
        /// Nested enable/disable with a counter. From 1, disable gives 0 and disables; a second
        /// disable gives -1 and stays disabled. The next enable tests -1 before incrementing and
        /// stays disabled; only the following enable sees 0, enables, and leaves the count at 1.
        /// </summary>
        public void SetEnabled(bool enabled) {
            if (enabled) {
                if (_enabledRefCount++ == 0) {
                    base.IsEnabled = true;
                }
            }
            else {
                if (--_enabledRefCount == 0) {
                    base.IsEnabled = false;
                }
            }
        }

        private bool OnTouchDown(PenInfo penInfo, WhiteBoard.Model.Service.Input.PenTouchEventArgs e) {
            // Every enabled button under the pen's screen location records the pen as pressing it;
            // OnTouchUp removes the pen from all buttons.
            foreach (var button in _buttons) {
                if (button.IsEnabled) {
                    var rc = button.GetRectOnScreen();
                    if (rc.Contains(e.Location.ToWindowsPoint())) {
                        button.AddButtonPressedPenId(e.PenID);
                    }
                }
            }

            // Only the first pen down starts a drag; further pens update button state but leave
            // the drag owned by the first pen.
            if (!_dragMode.HasValue) {
                _dragStartPos = e.Location.ToWindowsPoint();
                _dragCurPos = e.Location.ToWindowsPoint();
                // Snapshot of the bounds at drag start; GetTransformedBounds works from it and the
                // pen offset, not from the changing current bounds.
                _initialBounds = _curBounds;

                _dragPenId = penInfo.Id;
                _dragMode = WhiteBoard.View.DrawingObject.SelectionHandleType.Move;
                // When _isWindows8 is set and the pen is not a mouse, the drag mode comes from the
                // handle grid under the point (None if there is none). Any item drag in the
                // owner's page thumbnail list is cancelled.
                if (_isWindows8) {
                    if (!_dragPenId.Value.IsMouse) {
                        _dragMode = WhiteBoard.View.DrawingObject.SelectionHandleType.None;
                        DependencyObject hitTest = WpfApplicationFramework.View.VisualExtensions.HitTest(this, e.GetPosition(this));
                        Grid grid = hitTest as Grid;
                        if (grid == null && hitTest != null) {
                            grid = hitTest.FindVisualAncestor<Grid>();
                        }
                        if (grid != null && grid.Tag != null && grid.Tag is WhiteBoard.View.DrawingObject.SelectionHandleType) {
                            var dragMode = (WhiteBoard.View.DrawingObject.SelectionHandleType)grid.Tag;
                            _dragMode = dragMode;
                        }

                        var editor = ((MainWindow)this.Owner).PageThumbPanel.ThumbnailListView;
                        editor.CancelItemDrag2();
                    }
                }
            }

            {
                var parent = this.Owner as MainWindow;
                if (parent != null) {
                    // Any touch on the shade closes the owner's open submenu.
                    parent.CloseSubMenu();
                }
            }

            _touchUpDeavtivate = true;
            // Returning true reports the touch-down as consumed by this window.
            return true;
        }
        private bool OnTouchUp(PenInfo penInfo, WhiteBoard.Model.Service.Input.PenTouchEventArgs e) {
            foreach (var button in _buttons) {
                // Every button drops the pen from its pressed set; a mouse pen also loses its
                // hover state, since a mouse-up ends its hover here.
                button.RemoveButtonPressedPenId(e.PenID);
                if (e.PenID.Type == WhiteBoard.Model.Service.Input.PenIDType.Mouse)
                    button.RemoveMouseOverPenId(e.PenID);
            }

            // Only the pen that started the drag ends it. All drag fields are cleared together and
            // the cursor override is removed.
            if (_dragPenId == penInfo.Id) {
                _dragStartPos = null;
                _dragCurPos = null;
                _dragMode = null;
                _initialBounds = null;
                _dragPenId = null;
                System.Windows.Input.Mouse.OverrideCursor = null;
            }

            // After a touch-down, the Windows 7 path reactivates the owner's drawing form that
            // OnLoaded deactivated.
            if (_touchUpDeavtivate) {
                if (WpfApplicationFramework.OperatingSystemExtensions.IsWindows7(global::System.Environment.OSVersion)) {
                    var parent = this.Owner as MainWindow;
                    if (parent != null) {
                        parent.ActivateDrawingForm(true);
                    }
                }
                _touchUpDeavtivate = false;
            }

            return false;
        }
        private bool OnTouchMove(PenInfo penInfo, WhiteBoard.Model.Service.Input.PenTouchEventArgs e) {
            var parent = this.Owner as MainWindow;
            if (parent != null) {
                // Clears hover highlights in the owner and its three tool dialogs, so only this
                // window's buttons show hover while a pen moves over it.
                parent.ClearMouseOver();
                if (parent.CaptureDialog != null) {
                    parent.CaptureDialog.ClearButtonHilight();
                }
                if (parent.RecorderDialog != null) {
                    parent.RecorderDialog.ClearButtonHilight();
                }
                if (parent.EducationToolsDialog != null) {
                    parent.EducationToolsDialog.ClearButtonHilight();
                }
            }
            foreach (var button in _buttons) {
                var rc = button.GetRectOnScreen();
                // A button is hovered only while enabled and under the pen; otherwise this pen's
                // hover is removed from it.
                if (rc.Contains(e.Location.ToWindowsPoint()) && button.IsEnabled) {
                    button.AddMouseOverPenId(e.PenID);
                }
                else {
                    button.RemoveMouseOverPenId(e.PenID);
                }
            }

            // Only the dragging pen updates the position. For mouse drags the system move loop
            // reads _dragCurPos through WM_MOVING/WM_SIZING.
            if (_dragPenId == penInfo.Id && _dragStartPos.HasValue && _dragMode.HasValue && _initialBounds.HasValue) {
                _dragCurPos = e.Location.ToWindowsPoint();
                // When _isWindows8 is set, non-mouse Move drags were not handed to the system
                // loop, so the new bounds are computed and applied to the window directly.
                if (_isWindows8) {
                    if (!_dragPenId.Value.IsMouse) {
                        if (_dragMode.Value == WhiteBoard.View.DrawingObject.SelectionHandleType.Move) {
                            _curBounds = GetTransformedBounds(_dragStartPos.Value, _dragCurPos.Value, _initialBounds.Value, _dragMode.Value);
                            this.Left = _curBounds.Left;
                            this.Top = _curBounds.Top;
                            this.Width = _curBounds.Width;
                            this.Height = _curBounds.Height;
                        }
                    }
                }
            }
            // Every touch-move reports true to the pen touch monitor, whether or not a drag is
            // active.
            return true;
        }

        public void ClearButtonHilight() {
            foreach (var button in _buttons) {
                button.ClearHilight();
            }
        }

        /// <summary>
        /// pos is taken in screen pixels and converted to device-independent units. The test
        /// rectangle is the current window grown by one unit on every side, and a hidden window
        /// never matches.
        /// </summary>
        public bool InRange(System.Windows.Point pos) {
            if (!this.IsVisible) {
                return false;
            }
            double scaleX, scaleY;
            WpfApplicationFramework.View.Utility.DPIUtil.GetDPIScale(out scaleX, out scaleY);
            pos.X /= scaleX;
            pos.Y /= scaleY;

            var rc = new System.Windows.Rect(this.Left, this.Top, this.Width, this.Height);
            rc.Inflate(1, 1);
            if (rc.Contains(pos)) {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Works in device-independent units: both pen positions and the target display bounds are
        /// divided by the DPI scale. Modes without a branch below return initialBounds unchanged.
        /// </summary>
        private System.Windows.Rect GetTransformedBounds(System.Windows.Point startPos, System.Windows.Point curPos, System.Windows.Rect initialBounds, WhiteBoard.View.DrawingObject.SelectionHandleType mode) {
            double scaleX, scaleY;
            WpfApplicationFramework.View.Utility.DPIUtil.GetDPIScale(out scaleX, out scaleY);
            startPos.X /= scaleX;
			startPos.Y /= scaleY;
			curPos.X /= scaleX;
			curPos.Y /= scaleY;

            var screenBounds = WhiteBoard.Model.Application.ApplicationModel.TargetDisplay.Bounds;
            screenBounds.X = (int)(screenBounds.X / scaleX);
            screenBounds.Y = (int)(screenBounds.Y / scaleY);
            screenBounds.Width = (int)(screenBounds.Width / scaleX);
            screenBounds.Height = (int)(screenBounds.Height / scaleY);

            var minSize = new System.Windows.Size(MIN_WIDTH, MIN_HEIGHT);

            var bounds = initialBounds;
            double offsetX = curPos.X - startPos.X;
            double offsetY = curPos.Y - startPos.Y;

            if (mode == WhiteBoard.View.DrawingObject.SelectionHandleType.Move) {
                // Clamps the moved origin so the window stays on the display, then snaps any edge
                // within 30 units of the display edge onto it. On a 1920x1080 display at scale 1,
                // bounds (100,100,800,600) dragged by (-80,10) give X 20, which snaps to 0, and Y
                // 110.
                bounds.X = Math.Min(Math.Max(initialBounds.X + offsetX, screenBounds.X), screenBounds.Right - _curBounds.Width);
                bounds.Y = Math.Min(Math.Max(initialBounds.Y + offsetY, screenBounds.Y), screenBounds.Bottom - _curBounds.Height);

                if (Math.Abs(bounds.X - screenBounds.X) < 30) {
                    bounds.X = screenBounds.X;
                }
                if (Math.Abs(bounds.Y - screenBounds.Y) < 30) {
                    bounds.Y = screenBounds.Y;
                }
                if (Math.Abs(bounds.Right - screenBounds.Right) < 30) {
                    bounds.X = screenBounds.Right - bounds.Width;
                }
                if (Math.Abs(bounds.Bottom - screenBounds.Bottom) < 30) {
                    bounds.Y = screenBounds.Bottom - bounds.Height;
                }
            }
            else if (mode == WhiteBoard.View.DrawingObject.SelectionHandleType.ResizeTopLeft) {
                // Left-edge handles keep the right edge fixed: width is initial width minus the
                // offset, at least 240 and at most the distance from the display's left edge to
                // the window's right edge. X moves by the offset within the same limits.
                bounds.Width = Math.Min(Math.Max(initialBounds.Width - offsetX, minSize.Width), initialBounds.Right - screenBounds.X);
                bounds.Height = Math.Min(Math.Max(initialBounds.Height - offsetY, minSize.Height), initialBounds.Bottom - screenBounds.Y);
                bounds.X = Math.Max(Math.Min(initialBounds.X + offsetX, initialBounds.Right - minSize.Width), screenBounds.X);
                bounds.Y = Math.Max(Math.Min(initialBounds.Y + offsetY, initialBounds.Bottom - minSize.Height), screenBounds.Y);

                // A left edge that lands within 30 units of the display's left edge is snapped to
                // it, widening the window by the gap. With initial X 50, width 800 and offset -30,
                // X 20 snaps to 0 and width becomes 850.
                if (Math.Abs(bounds.X - screenBounds.X) < 30) {
                    bounds.Width = initialBounds.Width + Math.Abs(initialBounds.X - screenBounds.X);
                    bounds.X = screenBounds.X;
                }
                if (Math.Abs(bounds.Y - screenBounds.Y) < 30) {
                    bounds.Height = initialBounds.Height + Math.Abs(initialBounds.Y - screenBounds.Y);
                    bounds.Y = screenBounds.Y;
                }
            }
            else if (mode == WhiteBoard.View.DrawingObject.SelectionHandleType.ResizeBottomLeft) {
                // The bottom-left handle grows height downward from the fixed top, capped at the
                // display bottom; Y is left at its initial value.
                bounds.Width = Math.Min(Math.Max(initialBounds.Width - offsetX, minSize.Width), initialBounds.Right - screenBounds.X);
                bounds.Height = Math.Min(Math.Max(initialBounds.Height + offsetY, minSize.Height), screenBounds.Bottom - initialBounds.Y);
                bounds.X = Math.Max(Math.Min(initialBounds.X + offsetX, initialBounds.Right - minSize.Width), screenBounds.X);

                if (Math.Abs(bounds.X - screenBounds.X) < 30) {
                    bounds.Width = initialBounds.Width + Math.Abs(initialBounds.X - screenBounds.X);
                    bounds.X = screenBounds.X;
                }
                // A bottom edge within 30 units of the display bottom snaps down by widening
                // height to reach it.
                if (Math.Abs(bounds.Bottom - screenBounds.Bottom) < 30) {
                    bounds.Height = initialBounds.Height + Math.Abs(initialBounds.Bottom - screenBounds.Bottom);
                }
            }
            else if (mode == WhiteBoard.View.DrawingObject.SelectionHandleType.ResizeTopRight) {
                // Right-edge handles keep the left edge fixed: width grows with the offset, at
                // least 240 and at most up to the display's right edge.
                bounds.Width = Math.Min(Math.Max(initialBounds.Width + offsetX, minSize.Width), screenBounds.Right - initialBounds.X);
                bounds.Height = Math.Min(Math.Max(initialBounds.Height - offsetY, minSize.Height), initialBounds.Bottom - screenBounds.Y);
                bounds.Y = Math.Max(Math.Min(initialBounds.Y + offsetY, initialBounds.Bottom - minSize.Height), screenBounds.Y);

                // A right edge within 30 units snaps out to the display edge. With initial X 1000
                // and width 900, an offset of 5 gives right 1905, so width becomes 920 to reach
                // 1920.
                if (Math.Abs(bounds.Right - screenBounds.Right) < 30) {
                    bounds.Width = initialBounds.Width + Math.Abs(initialBounds.Right - screenBounds.Right);
                }
                if (Math.Abs(bounds.Y - screenBounds.Y) < 30) {
                    bounds.Height = initialBounds.Height + Math.Abs(initialBounds.Y - screenBounds.Y);
                    bounds.Y = screenBounds.Y;
                }
            }
            else if (mode == WhiteBoard.View.DrawingObject.SelectionHandleType.ResizeBottomRight) {
                // The bottom-right handle changes only width and height; the origin stays where it
                // was at drag start.
                bounds.Width = Math.Min(Math.Max(initialBounds.Width + offsetX, minSize.Width), screenBounds.Right - initialBounds.X);
                bounds.Height = Math.Min(Math.Max(initialBounds.Height + offsetY, minSize.Height), screenBounds.Bottom - initialBounds.Y);

                if (Math.Abs(bounds.Right - screenBounds.Right) < 30) {
                    bounds.Width = initialBounds.Width + Math.Abs(initialBounds.Right - screenBounds.Right);
                }
                if (Math.Abs(bounds.Bottom - screenBounds.Bottom) < 30) {
                    bounds.Height = initialBounds.Height + Math.Abs(initialBounds.Bottom - screenBounds.Bottom);
                }
            }
            else if (mode == WhiteBoard.View.DrawingObject.SelectionHandleType.ResizeCenterLeft) {
                // The side handle on the left changes only X and width, using the same limits and
                // snap as the corner handles.
                bounds.Width = Math.Min(Math.Max(initialBounds.Width - offsetX, minSize.Width), initialBounds.Right - screenBounds.X);
                bounds.X = Math.Max(Math.Min(initialBounds.X + offsetX, initialBounds.Right - minSize.Width), screenBounds.X);

                if (Math.Abs(bounds.X - screenBounds.X) < 30) {
                    bounds.Width = initialBounds.Width + Math.Abs(initialBounds.X - screenBounds.X);
                    bounds.X = screenBounds.X;
                }
            }
            else if (mode == WhiteBoard.View.DrawingObject.SelectionHandleType.ResizeCenterRight) {
                // The side handle on the right changes only width; X stays at its initial value.
                bounds.Width = Math.Min(Math.Max(initialBounds.Width + offsetX, minSize.Width), screenBounds.Right - initialBounds.X);

                if (Math.Abs(bounds.Right - screenBounds.Right) < 30) {
                    bounds.Width = initialBounds.Width + Math.Abs(initialBounds.Right - screenBounds.Right);
                }
            }
            else if (mode == WhiteBoard.View.DrawingObject.SelectionHandleType.ResizeTopCenter) {
                // The top-centre handle keeps the bottom edge fixed and changes only Y and height,
                // snapping to the display top within 30 units.
                bounds.Height = Math.Min(Math.Max(initialBounds.Height - offsetY, minSize.Height), initialBounds.Bottom - screenBounds.Y);
                bounds.Y = Math.Max(Math.Min(initialBounds.Y + offsetY, initialBounds.Bottom - minSize.Height), screenBounds.Y);

                if (Math.Abs(bounds.Y - screenBounds.Y) < 30) {
                    bounds.Height = initialBounds.Height + Math.Abs(initialBounds.Y - screenBounds.Y);
                    bounds.Y = screenBounds.Y;
                }
            }
            else if (mode == WhiteBoard.View.DrawingObject.SelectionHandleType.ResizeBottomCenter) {
                // The bottom-centre handle changes only height from the fixed top, snapping to the
                // display bottom within 30 units.
                bounds.Height = Math.Min(Math.Max(initialBounds.Height + offsetY, minSize.Height), screenBounds.Bottom - initialBounds.Y);

                if (Math.Abs(bounds.Bottom - screenBounds.Bottom) < 30) {
                    bounds.Height = initialBounds.Height + Math.Abs(initialBounds.Bottom - screenBounds.Bottom);
                }
            }

            return bounds;
        }

        /// <summary>
        /// Passes this window's handle as the insert-after argument of SetWindowPos. The given
        /// visual's window is stacked directly after this one without being moved, resized or
        /// activated. A null visual is ignored.
        /// </summary>
        private void SetZOrder(System.Windows.Media.Visual visual) {
            if (visual == null)
                return;

            var hWndMe = WpfApplicationFramework.View.Helper.Win32Window.GetWindowHandle(this);
            var hWnd = WpfApplicationFramework.View.Helper.Win32Window.GetWindowHandle(visual);
            WhiteBoard.Model.Utility.PInvokeUtil.SetWindowPos(hWnd, hWndMe, 0, 0, 0, 0,
                (uint)(WhiteBoard.Model.Utility.PInvokeUtil.SWP.SWP_NOSIZE |
                WhiteBoard.Model.Utility.PInvokeUtil.SWP.SWP_NOMOVE |
                WhiteBoard.Model.Utility.PInvokeUtil.SWP.SWP_NOACTIVATE));
        }

        private void SetZOrderForMagnifier(IntPtr hTargetWnd) {
            if (hTargetWnd != IntPtr.Zero) {
                var hWnd = WpfApplicationFramework.View.Helper.Win32Window.GetWindowHandle(this);
                WhiteBoard.Model.Utility.PInvokeUtil.SetWindowPos(hWnd, hTargetWnd, 0, 0, 0, 0,
                    (uint)(WhiteBoard.Model.Utility.PInvokeUtil.SWP.SWP_NOSIZE |
                    WhiteBoard.Model.Utility.PInvokeUtil.SWP.SWP_NOMOVE |
                    WhiteBoard.Model.Utility.PInvokeUtil.SWP.SWP_NOACTIVATE));
            }
        }

        private void ChangeWindowBounds(System.Drawing.Rectangle newBounds, System.Drawing.Rectangle oldBounds) {
            // A new display smaller than the application's minimum resolution is ignored, leaving
            // the window and its bounds as they were.
            var minSize = WhiteBoard.Model.Application.ApplicationModel.MinimumDisplayResolution;
            if (newBounds.Width < minSize.Width || newBounds.Height < minSize.Height)
                return;

            double scaleX, scaleY;
            WpfApplicationFramework.View.Utility.DPIUtil.GetDPIScale(out scaleX, out scaleY);

            newBounds.X = (int)(newBounds.X / scaleX);
            newBounds.Y = (int)(newBounds.Y / scaleY);
            newBounds.Width = (int)(newBounds.Width / scaleX);
            newBounds.Height = (int)(newBounds.Height / scaleY);

            oldBounds.X = (int)(oldBounds.X / scaleX);
            oldBounds.Y = (int)(oldBounds.Y / scaleY);
            oldBounds.Width = (int)(oldBounds.Width / scaleX);
            oldBounds.Height = (int)(oldBounds.Height / scaleY);

            // Scales the tracked bounds by the ratio of new to old display size. From 1920x1080 to
            // 1280x720 at scale 1, bounds (100,100,960,540) become (66,66,640,360).
            var scaleW = (double)newBounds.Width / (double)oldBounds.Width;
            var scaleH = (double)newBounds.Height / (double)oldBounds.Height;
            var bounds = new System.Drawing.Rectangle(
                (int)(_curBounds.X * scaleW),
                (int)(_curBounds.Y * scaleH),
                (int)(_curBounds.Width * scaleW),
                (int)(_curBounds.Height * scaleH));

            // Size is first capped to the new display and then raised to the 240 minimum, so the
            // minimum wins on a display narrower than it.
            bounds.Width = Math.Max(Math.Min(bounds.Width, newBounds.Width), MIN_WIDTH);
            bounds.Height = Math.Max(Math.Min(bounds.Height, newBounds.Height), MIN_HEIGHT);

            // Shifts the rescaled rectangle back inside the display. For example, X 1000 with
            // width 400 on a 1280-wide display has right edge 1400, so X becomes 880.
            if (bounds.Left < newBounds.Left) {
                bounds.X = newBounds.Left;
            }
            if (bounds.Right > newBounds.Right) {
                bounds.X = newBounds.Right - bounds.Width;
            }
            if (bounds.Top < newBounds.Top) {
                bounds.Y = newBounds.Top;
            }
            if (bounds.Bottom > newBounds.Bottom) {
                bounds.Y = newBounds.Bottom - bounds.Height;
            }

            this.Left = bounds.X;
            this.Top = bounds.Y;
            this.Width = bounds.Width;
            this.Height = bounds.Height;
            // The applied rectangle becomes the new _curBounds, so SizeChanged snaps to it
            // afterward.
            _curBounds = bounds.ToRect();
        }

        /// <summary>
        /// Converts bounds from device-independent units to pixels and writes them into the RECT
        /// that Windows proposed during a move or size. Width and height are raised to at least
        /// MIN_WIDTH/MIN_HEIGHT pixels.
        /// </summary>
        private void SetWindowRect(WhiteBoard.View.DrawingObject.SelectionHandleType dragMode, ref WhiteBoard.Model.Utility.PInvokeUtil.RECT rect, System.Windows.Rect bounds) {
            double scaleX, scaleY;
            WpfApplicationFramework.View.Utility.DPIUtil.GetDPIScale(out scaleX, out scaleY);
            var x = (int)(bounds.Left * scaleX);
            var y = (int)(bounds.Top * scaleY);
            var width = Math.Max((int)(bounds.Width * scaleX), MIN_WIDTH);
            var height = Math.Max((int)(bounds.Height * scaleY), MIN_HEIGHT);

            switch (dragMode) {
            // A move writes all four edges from bounds.
            case WhiteBoard.View.DrawingObject.SelectionHandleType.Move: {
                rect.left = x;
                rect.right = x + width;
                rect.top = y;
                rect.bottom = y + height;
            }
            break;
            // Side handles keep the opposite edge from the proposed RECT, set the size along the
            // dragged axis, and pin the other axis to bounds' position with the computed size.
            case WhiteBoard.View.DrawingObject.SelectionHandleType.ResizeCenterLeft: {
                rect.left = rect.right - width;
                rect.top = y;
                rect.bottom = rect.top + height;
            }
            break;
            case WhiteBoard.View.DrawingObject.SelectionHandleType.ResizeCenterRight: {
                rect.right = rect.left + width;
                rect.top = y;
                rect.bottom = rect.top + height;
            }
            break;
            case WhiteBoard.View.DrawingObject.SelectionHandleType.ResizeTopCenter: {
                rect.top = rect.bottom - height;
                rect.left = x;
                rect.right = rect.left + width;
            }
            break;
            case WhiteBoard.View.DrawingObject.SelectionHandleType.ResizeBottomCenter: {
                rect.bottom = rect.top + height;
                rect.left = x;
                rect.right = rect.left + width;
            }
            break;
            // Corner handles keep both opposite edges from the proposed RECT and set only the
            // dragged edges from the computed width and height.
            case WhiteBoard.View.DrawingObject.SelectionHandleType.ResizeTopLeft: {
                rect.left = rect.right - width;
                rect.top = rect.bottom - height;
            }
            break;
            case WhiteBoard.View.DrawingObject.SelectionHandleType.ResizeTopRight: {
                rect.right = rect.left + width;
                rect.top = rect.bottom - height;
            }
            break;
            case WhiteBoard.View.DrawingObject.SelectionHandleType.ResizeBottomLeft: {
                rect.left = rect.right - width;
                rect.bottom = rect.top + height;
            }
            break;
            case WhiteBoard.View.DrawingObject.SelectionHandleType.ResizeBottomRight: {
                rect.right = rect.left + width;
                rect.bottom = rect.top + height;
            }
            break;
            }
        }
    }
}
#pragma warning restore 1591
