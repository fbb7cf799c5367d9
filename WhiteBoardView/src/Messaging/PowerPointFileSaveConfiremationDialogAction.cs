/*
 * Interaction action that handles a PowerPoint file save confirmation message. It shows the save
 * dialog modally on the associated element's dispatcher and writes the dialog result and the
 * overwrite choice back into the message. When the dialog loads and a display position is stored
 * on the dialog type, that position is scaled by the inverse DPI scale and clamped inside the
 * canvas area given by CanvasBounds.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using WhiteBoard.Model.Utility;
using WpfApplicationFramework.View.Utility;
using WpfApplicationFramework.Helper;
using WhiteBoard.View.Dialog;

using Microsoft.Win32;
using System.Windows.Interactivity;
using WpfApplicationFramework.Messaging;

namespace WhiteBoard.View.Messaging
{
    /// <summary>
    /// PowerPoint挿入図上書き保存確認ダイアログ表示アクションクラスの定義
    /// </summary>
    class PowerPointFileSaveConfiremationDialogAction : InteractionMessageAction<FrameworkElement>
    {
        /// <summary>
        /// インスタンスの初期化
        /// </summary>
        public PowerPointFileSaveConfiremationDialogAction()
        {
        }

        /// <summary>
        /// Backing property for CanvasBounds. Its default is a rect whose fields are all NaN;
        /// Dialog_Loaded reads the canvas size from it.
        /// </summary>
        public static readonly DependencyProperty CanvasBoundsProperty =
            DependencyProperty.Register("CanvasBounds", typeof(Rect), typeof(PowerPointFileSaveConfiremationDialogAction),
            new UIPropertyMetadata(new Rect(double.NaN, double.NaN, double.NaN, double.NaN)));

        /// <summary>
        /// キャンパス描画領域を取得または設定する
        /// </summary>
        public Rect CanvasBounds
        {
            get { return (Rect)GetValue(CanvasBoundsProperty); }
            set { SetValue(CanvasBoundsProperty, value); }
        }

        /// <summary>
        /// アクションを呼び出す
        /// </summary>
        /// <param name="message">インタラクションメッセージ</param>
        /// <returns>アクションを呼び出したかどうか</returns>
        protected override bool InvokeAction(WpfApplicationFramework.Messaging.InteractionMessage message)
        {
            PowerPointFileSaveConfirmationMessage msg = message as PowerPointFileSaveConfirmationMessage;
            // Returns false for any other message type, leaving that message unhandled by this
            // action.
            if (msg == null)
            {
                return (false);
            }

            // Pending dispatcher work is processed before the dialog opens.
            DispatcherHelper.DoEvents();
            // Invoke is synchronous, so Response and IsOverWrite are set before this method
            // returns true.
            this.Dispatcher.Invoke(new Action(() =>
            {
                // Any exception while creating or showing the dialog is swallowed, and the method
                // still returns true; the message then keeps its earlier Response.
                try
                {

                    PowerPointFileSaveMsgDialog dialog = new PowerPointFileSaveMsgDialog();
                    dialog.Owner = Window.GetWindow(this.AssociatedObject);
                    dialog.Image = MessageBoxImage.Question;
                    // Hooked before ShowDialog so placement happens on load, and removed after the
                    // modal dialog closes.
                    dialog.Loaded += new RoutedEventHandler(Dialog_Loaded);

                    msg.Response = dialog.ShowDialog();
                    msg.IsOverWrite = dialog.IsOverWrite;

                    dialog.Loaded -= new RoutedEventHandler(Dialog_Loaded);
                }
                catch
                {
                }
            }), null);



            return (true);
        }

        /// <summary>
        /// ダイアログ起動時処理
        /// <summary>
        /// <param name="sender">イベントソース</param>
        /// <param name="e">イベントデータ</param>
        void Dialog_Loaded(object sender, RoutedEventArgs e)
        {
            PowerPointFileSaveMsgDialog dlg = sender as PowerPointFileSaveMsgDialog;
            if (dlg == null)
            {
                return;
            }

            Point dialogPos;
            Size canvasSize;
            double dpiScX, dpiScY, scaleDpiX, scaleDpiY;


            // 表示位置が確定済みである場合
            if (PowerPointFileSaveMsgDialog.DisplayPosition != null)
            {
                // Position stored on the dialog type. When none is stored, the dialog keeps its
                // default placement.
                dialogPos = (Point)PowerPointFileSaveMsgDialog.DisplayPosition;
                canvasSize = this.CanvasBounds.Size;
            

                // DPI開く
                DPIUtil.GetDPIScale(out dpiScX, out dpiScY);
                // Divides by the DPI scale. At 1.5, a stored point of (600, 300) becomes (400,
                // 200), and the canvas size shrinks the same way.
                scaleDpiX = 1 / dpiScX;
                scaleDpiY = 1 / dpiScY;

                dialogPos.X *= scaleDpiX;
                dialogPos.Y *= scaleDpiY;
                canvasSize.Width *= scaleDpiX;
                canvasSize.Height *= scaleDpiY;

                // Clamps each axis between 0 and the canvas edge minus a 20 unit margin and the
                // dialog's size. A 1280 wide canvas with a 400 wide dialog gives a Left of at most
                // 860.
                dlg.Left = Math.Min(Math.Max(dialogPos.X, 0), canvasSize.Width - 20 - dlg.ActualWidth);
                dlg.Top = Math.Min(Math.Max(dialogPos.Y, 0), canvasSize.Height - 20 - dlg.ActualHeight);
            }

        }
    }
}
