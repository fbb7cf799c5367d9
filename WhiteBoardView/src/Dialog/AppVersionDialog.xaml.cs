using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows;
using WhiteBoard.Model.Application;
using WhiteBoard.Model.Utility;
using WpfApplicationFramework.View.Helper;
using WpfApplicationFramework.View.Utility;

namespace WhiteBoard.View.Dialog {
    /// <summary>
    /// バージョン情報表示ダイアログ
    /// </summary>
    internal partial class AppVersionDialog : WpfApplicationFramework.View.ViewDialogBase {

        public static Point? DisplayPosition {
            get; set;
        }

        /// <summary>
        /// Passes a null view model, so the dialog opens with a null DataContext.
        /// </summary>
        public AppVersionDialog()
            : this(null) {
        }

        public AppVersionDialog(MainWindowViewModel vm) {

            //コンストラクタ
            this.DataContext = vm;
            this.AutoMovableBounds = true;

            //レイアウトの初期化
            InitializeComponent();

            //アセンブリ情報表示
            Assembly asm = Assembly.GetEntryAssembly();

            _appVersion.Content = ApplicationModel.AppVersionString;

            try {
                var customs = asm.GetCustomAttributes(typeof(AssemblyCopyrightAttribute), false);
                if(0<customs.Length) {
                    _appCopyright.Content = ((AssemblyCopyrightAttribute)customs[0]).Copyright;
                }
            }
            catch(Exception) {}

            //「ドングルの状態」と「ペンアダプタのバージョン」の表示
            try {
                if(Properties.Settings.Default.ShowPenAdapterVersion) {
                    _penAdapterVersion.Visibility = Visibility.Visible;
                    // "---" stays visible unless the native call returns 0, which the code treats
                    // as success.
                    _dongleVersion.Content = "---";

                    ushort version;
                    int ret = GetPenAdapterVersion(out version);
                    if(ret == 0) {
                        // The high byte is the major number and the low byte becomes hundredths.
                        // For example, 0x0123 gives major 1 and minor 35/100, so the label shows
                        // "1.35".
                        var major = ((version >> 8));
                        var minor = ((version & 0xFF) / 100d);
                        _dongleVersion.Content = String.Format("{0:F2}", major + minor);
                    }
                }
                else {
                    _penAdapterVersion.Visibility = Visibility.Collapsed;
                }
            }
            catch(Exception) {}
        }


        /// <summary>
        /// A missing DLL or entry point throws on the first call, and the constructor's catch
        /// absorbs it.
        /// </summary>
        [DllImport("WhiteBoard.Native.dll")]
        private static extern Int32 GetPenAdapterVersion(out UInt16 version);


        //------------------------------------------------------------
        // ウィンドウ メッセージハンドラ
        //------------------------------------------------------------

        protected override void OnSourceInitialized(EventArgs e) {
            base.OnSourceInitialized(e);
            // This runs here rather than in the constructor because WPF creates the window handle
            // only at source initialization.
            base.HookWndProc(true);
        }

        protected override void OnLoaded(object sender, RoutedEventArgs e) {
            base.OnLoaded(sender, e);
            
            // Removing these commands leaves the dialog unable to be minimized, maximized,
            // restored or resized through the system menu.
            IntPtr hSysMenu = PInvokeUtil.GetSystemMenu(Win32Window.GetWindowHandle(this), false);
            PInvokeUtil.DeleteMenu(hSysMenu, PInvokeUtil.SC_MINIMIZE, PInvokeUtil.MF_BYCOMMAND);
            PInvokeUtil.DeleteMenu(hSysMenu, PInvokeUtil.SC_MAXIMIZE, PInvokeUtil.MF_BYCOMMAND);
            PInvokeUtil.DeleteMenu(hSysMenu, PInvokeUtil.SC_RESTORE, PInvokeUtil.MF_BYCOMMAND);
            PInvokeUtil.DeleteMenu(hSysMenu, PInvokeUtil.SC_SIZE, PInvokeUtil.MF_BYCOMMAND);

            this.EnableToggleTouchEffect(false);

            try {
                // If the composition query throws, the default render mode is kept.
                if(!PInvokeUtil.DwmIsCompositionEnabled()) { //テーマが「Aero」以外ならば
                    this.RenderMode = System.Windows.Interop.RenderMode.SoftwareOnly;
                }
                
            }
            catch(Exception) {}
        }

        protected override IntPtr WndProc(IntPtr hWnd, Int32 msg, IntPtr wParam, IntPtr lParam, ref Boolean handled) {

            //WM_SYSKEYDOWN（Alt+F4 による閉じる操作の無効化）
            if(msg == 0x0104) {
                Int32 cmd = wParam.ToInt32();
                if(cmd == 0x0073) { //F4キーのみ対処する
                    handled = true;
                }
                // Every WM_SYSKEYDOWN returns here without reaching the base WndProc; only F4 is
                // also marked handled.
                return IntPtr.Zero;
            }

            //WM_SYSCOMMAND（メニューのキーボード起動無効化）
            else if(msg == 0x0112) {
                // The low four bits of wParam are masked off before comparing with SC_KEYMENU
                // (0xF100), the menu opened from the keyboard.
                if((wParam.ToInt32() & 0xFFF0) == 0xF100) {
                    handled = true;
                }
            }

            //WM_NCRBUTTONDOWN（右クリック）
            else if(msg == 0x00A4) {
                // The message is marked handled but is still passed to the base WndProc below.
                handled = true;
            }

            return base.WndProc(hWnd, msg, wParam, lParam, ref handled);
        }
    }
}
