/*
 * Shows an information message in a modal box owned by the window that hosts the attached element,
 * run on that element's dispatcher.
 */
using System;
using System.Windows;
using WpfApplicationFramework.Helper;
using WpfApplicationFramework.Messaging;
using WpfApplicationFramework.Messaging.Actions;
using WpfApplicationFramework.Messaging.Message;

namespace WhiteBoard.View.Messaging
{
    public class InformationDialogAction : WpfApplicationFramework.Messaging.Actions.InformationDialogAction
    {
        public InformationDialogAction()
        {
        }

        #region InteractionAction

        protected override bool InvokeAction(InteractionMessage message)
        {
            // Messages of any other type are declined by returning false, and nothing is shown.
            var msg = message as InformationMessage;
            if (msg == null)
            {
                return false;
            }

            DispatcherHelper.DoEvents();
            // Invoke blocks until the delegate finishes, so true is returned only after the box is
            // closed or after an error was swallowed.
            this.Dispatcher.Invoke(
               new Action(() =>
               {
                   try
                   {
                       Window owner = Window.GetWindow(this.AssociatedObject);
                       MessageBox.Show(owner, msg.Text, msg.Caption, MessageBoxButton.OK, msg.Image);
                   }
                   catch
                   {
                       // 何をしても呼び出し側に戻すと落ちるから、何もしない

                   }
                   finally
                   {
                       // フックを解放する
                       MessageBox.ReleaseHook();
                   }
               }));

            return true;
        }

        #endregion
    }
}
