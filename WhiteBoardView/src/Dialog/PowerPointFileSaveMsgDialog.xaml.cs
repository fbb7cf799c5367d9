using System;
using System.Windows;
using System.Windows.Interop;
using WhiteBoard.Model.Utility;
using WpfApplicationFramework.View;
using WpfApplicationFramework.View.Helper;

namespace WhiteBoard.View.Dialog
{
    /// <summary>
    /// 修正後のプレゼンテーションを保存するかを確認するダイアログ(上書き保存/名前を付けて保存/キャンセル)
    /// </summary>
    internal partial class PowerPointFileSaveMsgDialog
    {
        /// <summary>
        /// 表示するアイコンの種類を取得・設定する依存プロパティ
        /// </summary>
        public static readonly DependencyProperty ImageProperty = DependencyProperty.Register("Image", typeof(MessageBoxImage), typeof(PowerPointFileSaveMsgDialog), new UIPropertyMetadata(MessageBoxImage.Question));

        public PowerPointFileSaveMsgDialog()
        {
            InitializeComponent();
            AutoMovableBounds = true;
        }

        /// <summary>
        /// ダイアログの左上座標を取得または設定します。
        /// </summary>
        public static Point? DisplayPosition { get; set; }

        public MessageBoxImage Image
        {
            get { return (MessageBoxImage)GetValue(ImageProperty); }
            set { SetValue(ImageProperty, value); }
        }

        /// <summary>
        /// 上書き保存が選ばれたかどうか(false は名前を付けて保存)
        /// </summary>
        public bool IsOverWrite { get; private set; }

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
            PInvokeUtil.DeleteMenu(hmenu, 0xF020, 0);   // SC_MINIMIZE
            PInvokeUtil.DeleteMenu(hmenu, 0xF030, 0);   // SC_MAXIMIZE
            PInvokeUtil.DeleteMenu(hmenu, 0xF120, 0);   // SC_RESTORE
            PInvokeUtil.DeleteMenu(hmenu, 0xF000, 0);   // SC_SIZE

            // タッチ効果を解除
            EnableToggleTouchEffect(false);

            //DWM無効時はレンダーモードをSoftwareOnlyに変更
            try
            {
                if (!PInvokeUtil.DwmIsCompositionEnabled())
                {
                    this.RenderMode = RenderMode.SoftwareOnly;
                }
            }
            catch (Exception)
            { }
        }

        private void OverWriteButton_Click(object sender, RoutedEventArgs e)
        {
            this.IsOverWrite = true;
            this.DialogResult = true;
        }

        private void SaveAsButton_Click(object sender, RoutedEventArgs e)
        {
            this.IsOverWrite = false;
            this.DialogResult = true;
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
    }
}
