/*
 * Code-behind for a file-save message dialog that shows a file path and a system icon. Once
 * loaded, it strips size-related commands from the system menu, turns off toggle touch effects and
 * falls back to software rendering when desktop composition is off. FolderOpenAction, attached to
 * the path link, closes the hosting window with DialogResult false. It then queues Explorer to
 * open with the saved file selected and, if the setting is on, starts the tablet input panel.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Threading;
using WhiteBoard.Model.Utility;
using System.Windows.Interop;
using WpfApplicationFramework.View;
using WpfApplicationFramework.View.Helper;

namespace WhiteBoard.View.Dialog
{
    /// <summary>
    /// FileSaveMsgDialog.xaml の相互作用ロジック
    /// </summary>
    internal partial class FileSaveMsgDialog
    {
        /// <summary>
        /// フッダに表示するファイルパスを取得・設定する依存プロパティ
        /// </summary>
        public static readonly DependencyProperty FilePathProperty = DependencyProperty.Register("FilePath", typeof(string), typeof(FileSaveMsgDialog), new UIPropertyMetadata(null));

        /// <summary>
        /// ファイルパスを取得・設定します。
        /// </summary>
        public string FilePath
        {
            get { return (string)GetValue(FilePathProperty); }
            set { SetValue(FilePathProperty, value); }
        }

        /// <summary>
        /// 表示するアイコンの種類を取得・設定する依存プロパティ
        /// </summary>
        public static readonly DependencyProperty ImageProperty = DependencyProperty.Register("Image", typeof(MessageBoxImage), typeof(FileSaveMsgDialog), new UIPropertyMetadata(MessageBoxImage.Asterisk));

        /// <summary>
        /// ダイアログの左上座標を取得または設定します。
        /// </summary>
        public static Point? DisplayPosition { get; set; }

        /// <summary>
        /// Defaults to Asterisk through the ImageProperty metadata; the icon converter turns this
        /// value into an image.
        /// </summary>
        public MessageBoxImage Image
        {
            get { return (MessageBoxImage)GetValue(ImageProperty); }
            set { SetValue(ImageProperty, value); }
        }

        public FileSaveMsgDialog()
        {
            InitializeComponent();
            AutoMovableBounds = true;
        }

        /// <summary>
        /// The window handle exists from this point on, so the message hook is installed here
        /// rather than in the constructor.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            HookWndProc(true);
        }

        protected override void OnLoaded(object sender, RoutedEventArgs e)
        {
            base.OnLoaded(sender, e);

            // システムメニューから最小化・最大化・元に戻す・サイズ変更を削除
            IntPtr hmenu = PInvokeUtil.GetSystemMenu(Win32Window.GetWindowHandle(this), false);
            // Flag 0 is MF_BYCOMMAND, so each call removes the item by its command ID.
            PInvokeUtil.DeleteMenu(hmenu, 0xF020, 0);   // SC_MINIMIZE
            PInvokeUtil.DeleteMenu(hmenu, 0xF030, 0);   // SC_MAXIMIZE
            PInvokeUtil.DeleteMenu(hmenu, 0xF120, 0);   // SC_RESTORE
            PInvokeUtil.DeleteMenu(hmenu, 0xF000, 0);   // SC_SIZE

            // タッチ効果を解除
            EnableToggleTouchEffect(false);

            //DWM無効時はレンダーモードをSoftwareOnlyに変更
            try
            {
                // If the DWM query throws, the exception is swallowed and the default render mode
                // stays.
                if (!PInvokeUtil.DwmIsCompositionEnabled())
                {
                    this.RenderMode = RenderMode.SoftwareOnly;
                }
            }
            catch (Exception)
            { }
        }
    }

    /// <summary>
    /// ファイルパスをフォルダを開く のクリックイベント処理を実行するアクションです。
    /// </summary>
    internal class FolderOpenAction : System.Windows.Interactivity.TriggerAction<FrameworkElement>
    {
        /// <summary>
        /// ファイルパスを取得・設定するプロパティ
        /// </summary>
        public static readonly DependencyProperty FilePathProperty = DependencyProperty.Register("FilePath", typeof(string), typeof(FolderOpenAction), new UIPropertyMetadata(null));

        /// <summary>
        /// ファイルパスを取得・設定します。
        /// </summary>
        public string FilePath
        {
            get { return (string)GetValue(FilePathProperty); }
            set { SetValue(FilePathProperty, value); }
        }

        public FolderOpenAction() { }

        protected override void Invoke(object parameter)
        {
            try
            {
                // Setting DialogResult closes a window shown with ShowDialog. If this throws, the
                // catch skips the Explorer launch as well.
                Window win = AssociatedObject.FindVisualAncestor<Window>();
                if (win != null)
                {
                    win.DialogResult = false;
                }

                // Reads the path now so that the queued action uses the value present at click
                // time.
                string wk = FilePath;
                // BeginInvoke queues the launch on the dispatcher, so it runs after this handler
                // returns and the dialog has begun closing.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    // "/select," makes Explorer open the containing folder with the file
                    // highlighted; the quotes keep paths with spaces intact.
                    Process.Start("explorer.exe", string.Format("/select, \"{0}\"", wk));

                    if (Model.Settings.SettingModel.UserProperties.General.ShowTabletPCInputPanel)
                    {
                        // TIPAuto起動の安定化のためにバックグランドスレッドではなく、メインスレッドからの呼び出し
                        Model.Service.TabTipsManager.StartTabTips();
                    }
                }));
            }
            catch (Exception)
            {
            }
        }
    }
}
