/*
 * Handles the message that clears selection. A DrawingObjectAllUnselectMessage is passed to the
 * main window's drawing form together with its pen ID and its list of objects to exclude; any
 * other message type is rejected with false.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using WpfApplicationFramework;
using WpfApplicationFramework.Messaging;

namespace WhiteBoard.View.Messaging
{
    /// <summary>
    /// 全選択解除メッセージ受信に対するアクション動作
    /// </summary>
    class DrawingObjectAllUnselectAction : InteractionMessageAction<MainWindow>
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public DrawingObjectAllUnselectAction()
        {
        }

        /// <summary>
        /// 全選択解除メッセージ受信に対する、アクション動作処理。
        /// </summary>
        /// <param name="message">受信メッセージ</param>
        /// <returns>true=成功、false=失敗</returns>
        protected override bool InvokeAction(InteractionMessage message)
        {
            var m = message as DrawingObjectAllUnselectMessage;
            if (m == null)
            {
                return false;
            }
            // The exclusion list is passed through unchanged, so objects listed in it keep their
            // selection.
            this.AssociatedObject.DrawingForm.UnselectAll(m.PenID,m.ExclusionDrawingObjects);
            
            return true;
        }
    }
}
