/*
 * Dialog variant of ViewWindowBase. Each constructor first runs the matching base constructor,
 * then overrides the base's chrome defaults to hide the icon and both size boxes and to turn on
 * closing with Escape. All of this happens before OnSourceInitialized turns those flags into
 * native styles.
 */
using System.Windows;
using System.Windows.Input;

namespace WpfApplicationFramework.View
{
    /// <summary>
    /// 對話方塊視窗基底類別
    /// </summary>
    public class ViewDialogBase : ViewWindowBase
    {
        public ViewDialogBase() : base()
        {
            this.ShowIcon = false;
            this.HasMinimizeBox = false;
            this.HasMaximizeBox = false;
            this.IsEscKeyClose = true;
        }

        public ViewDialogBase(Window owner) : base(owner)
        {
            this.ShowIcon = false;
            this.HasMinimizeBox = false;
            this.HasMaximizeBox = false;
            this.IsEscKeyClose = true;
        }

        public ViewDialogBase(System.IntPtr owner) : base(owner)
        {
            this.ShowIcon = false;
            this.HasMinimizeBox = false;
            this.HasMaximizeBox = false;
            this.IsEscKeyClose = true;
        }

        /// <summary>
        /// 適用 Key.Escape 時關閉
        /// </summary>
        public bool IsEscKeyClose { get; set; }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);

            // Base key handling runs first; when IsEscKeyClose is on, Escape clears DialogResult
            // to null and then closes the window.
            if (this.IsEscKeyClose && e.Key == Key.Escape)
            {
                this.DialogResult = null;
                this.Close();
            }
        }
    }
}
