/*
 * Offers background choices as buttons whose Tag holds either a Color or a numeric string for a
 * template. A click stores SelectedColor and SelectedTemplateNumber and sets DialogResult. The
 * window handling matches the about dialog: the procedure is hooked after source initialization,
 * the system menu is trimmed on load, and Alt+F4 is blocked. Without an owner, the dialog centers
 * itself on the primary screen and runs its own pen-touch monitor, which it stops and disposes on
 * close. With an owner, it only subscribes to TouchMove. Touch moves from non-mouse pens move the
 * system cursor to the reported location.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Interop;
using WhiteBoard.Model.Application;
using WhiteBoard.Model.Service.Input;
using WhiteBoard.Model.Utility;
using WpfApplicationFramework.Service;
using WpfApplicationFramework.View.Helper;
using WpfApplicationFramework.View.Utility;

namespace WhiteBoard.View.Dialog {
    /// <summary>
    /// BgdColorSelectDialog.xaml の相互作用ロジック
    /// </summary>
    internal partial class BgdColorSelectDialog : WpfApplicationFramework.View.ViewDialogBase {
        /// <summary>
        /// Makes the centering in OnRender run once, on the first pass, in addition to the call in
        /// OnLoaded.
        /// </summary>
        private Boolean _isFirstRender = true;

        public BgdColorSelectDialog(Window owner)
            : base(owner) {
            InitializeComponent();

            this.IsEscKeyClose = false;
            this.AutoMovableBounds = true;
        }

        protected override void OnSourceInitialized(EventArgs e) {
            base.OnSourceInitialized(e);

            base.HookWndProc(true);
        }

        protected override void OnLoaded(object sender, RoutedEventArgs e) {
            base.OnLoaded(sender, e);

            IntPtr hSysMenu = PInvokeUtil.GetSystemMenu(Win32Window.GetWindowHandle(this), false);
            PInvokeUtil.DeleteMenu(hSysMenu, PInvokeUtil.SC_MINIMIZE, PInvokeUtil.MF_BYCOMMAND);
            PInvokeUtil.DeleteMenu(hSysMenu, PInvokeUtil.SC_MAXIMIZE, PInvokeUtil.MF_BYCOMMAND);
            PInvokeUtil.DeleteMenu(hSysMenu, PInvokeUtil.SC_RESTORE, PInvokeUtil.MF_BYCOMMAND);
            PInvokeUtil.DeleteMenu(hSysMenu, PInvokeUtil.SC_SIZE, PInvokeUtil.MF_BYCOMMAND);

            this.UpdateLocation();
            this.EnableToggleTouchEffect(false);

            try {
                if(!PInvokeUtil.DwmIsCompositionEnabled()) { //テーマが「Aero」以外ならば
                    this.RenderMode = RenderMode.SoftwareOnly;
                }
            }
            catch(Exception) {}

            // Paired with StopPenTouchMonitoring in OnClosed, which removes the same TouchMove
            // handler.
            this.StartPenTouchMonitoring();
        }

        protected override void OnClosed(EventArgs e) {
            // The handler is detached before the base close logic runs.
            this.StopPenTouchMonitoring();
            base.OnClosed(e);
        }

        protected override void OnRender(DrawingContext drawingContext) {
            if(_isFirstRender) {
                _isFirstRender = false;
                this.UpdateLocation();
            }

            base.OnRender(drawingContext);
        }

        protected override IntPtr WndProc(IntPtr hwnd, Int32 msg, IntPtr wParam, IntPtr lParam, ref Boolean handled) {
            //WM_SYSKEYDOWN（Alt+F4 による閉じる操作の無効化）
            if(msg == 0x0104) {
                Int32 cmd = wParam.ToInt32();
                if(cmd == 0x0073) { //F4キーのみ対処する
                    handled = true;
                }

                // Any WM_SYSKEYDOWN skips the base WndProc; only F4 is marked handled.
                return IntPtr.Zero;
            }

            return base.WndProc(hwnd, msg, wParam, lParam, ref handled);
        }

        /// <summary>
        /// Centering applies only to ownerless dialogs; an owned dialog keeps its normal placement.
        /// </summary>
        private void UpdateLocation() {
            if(base.Owner == null) {
                Int32 dpiX = 0, dpiY = 0;
                // Screen bounds are in pixels and window coordinates are in 96-dpi units, so the
                // width is divided by dpi/96. For example, 1920 px at 144 dpi is 1280 units; a
                // 400-wide dialog then gets Left = (1280 - 400) / 2 = 440.
                DPIUtil.GetMonitorDPI(ref dpiX, ref dpiY);

                // Uses the primary screen, while StartPenTouchMonitoring configures the monitor
                // from ApplicationModel.TargetDisplay.
                var touchScreen = System.Windows.Forms.Screen.PrimaryScreen;

                base.Left = (touchScreen.Bounds.Width / (dpiX / 96.0d) - base.ActualWidth) / 2;
                base.Top = (touchScreen.Bounds.Height / (dpiY / 96.0d) - base.ActualHeight) / 2;
            }
        }

        private void ColorButton_Click(Object sender, RoutedEventArgs e) {
            var button = sender as Button;
            if(button != null) {
                // A Color tag means a plain color, so the template number is reset to 0.
                if(button.Tag is Color) {
                    this.SelectedColor = (Color)button.Tag;
                    this.SelectedTemplateNumber = 0;
                    if(this.SelectedColor == Colors.Transparent) {
                        this.SelectedColor = Color.FromArgb(1, 0, 0, 0); //透過色は塗りつぶすことができないのでほぼ透明な黒色にすり替える
                    }
                }
                else if(button.Tag is String) {
                    // A string tag selects a template: the color becomes Transparent and the tag
                    // is parsed with Int32.Parse, which throws on non-numeric text.
                    this.SelectedColor = Colors.Transparent;
                    this.SelectedTemplateNumber = Int32.Parse((String)button.Tag);
                }

                // Any other Tag type still ends the dialog, with SelectedColor and
                // SelectedTemplateNumber left as they were.
                base.DialogResult = true;
            }
        }

        private void PenTouchMonitor_TouchMove(Object sender, PenTouchEventArgs e) {
            //Bluetoothのペンを使って描画した場合は、後駆していることがあるのでマウスポインタを更新する
            if(e.PenID.IsMouse == false) {
                System.Windows.Forms.Cursor.Position = e.Location;
            }
        }

        public Color SelectedColor {
            get;
            private set;
        }

        public Int32 SelectedTemplateNumber {
            get;
            private set;
        }

        public Boolean IsCudEnabled {
            get;
            set;
        }

        /// <summary>
        /// Always the negation of IsCudEnabled.
        /// </summary>
        public Boolean IsCudDisabled {
            get {
                return this.IsCudEnabled == false;
            }
        }

        private void StartPenTouchMonitoring() {
            // Start and stop both resolve the monitor through this same service key.
            var monitor = ServiceProvider.Default.GetService<IPenTouchMonitor>("WhiteBoard.Model.Service.PenTouchMonitor");
            monitor.TouchMove += this.PenTouchMonitor_TouchMove;

            // Screen setup and monitoring start only without an owner; an owned dialog only adds
            // its TouchMove handler.
            if(base.Owner == null) {
                var display = ApplicationModel.TargetDisplay;
                monitor.SetScreenInfo(new ScreenInfo() {
                    Bounds = display.Bounds,
                    Orientation = display.Orientation,
                });
                monitor.StartMonitoring();
            }
        }

        private void StopPenTouchMonitoring() {
            var monitor = ServiceProvider.Default.GetService<IPenTouchMonitor>("WhiteBoard.Model.Service.PenTouchMonitor");
            monitor.TouchMove -= this.PenTouchMonitor_TouchMove;

            // Stops and disposes the monitor only in the ownerless case, matching the case in
            // which StartPenTouchMonitoring started it.
            if(base.Owner == null) {
                monitor.StopMonitoring();
                monitor.Dispose();
            }
        }
    }
}
