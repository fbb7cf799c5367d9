/*
 * Handles confirmation messages by showing a modal message box owned by the window hosting the
 * associated element and storing the chosen result on the message; any other message type is
 * declined by returning false.
 */
using System;
using System.Windows;
using System.Windows.Interactivity;
using WpfApplicationFramework;
using WpfApplicationFramework.Helper;
using WpfApplicationFramework.Messaging;
using WpfApplicationFramework.Messaging.Message;
using Action = WpfApplicationFramework.Messaging.Actions.ConfirmationDialogAction;

namespace WhiteBoard.View.Messaging
{
    public class ConfirmationDialogAction : Action
    {
        protected override bool InvokeAction(InteractionMessage message)
        {
            var msg = message as ConfirmationMessage;
            if (msg == null)
            {
                return false;
            }

            DispatcherHelper.DoEvents();

            // Invoke runs synchronously, so Response is set before true is returned; failures
            // while showing are swallowed, leaving Response unchanged, and ReleaseHook runs either
            // way.
            Dispatcher.Invoke(new System.Action( () => {
                try {
                    var owner = Window.GetWindow(AssociatedObject);
                    msg.Response = MessageBox.Show(owner, msg.Text, msg.Caption, msg.Button, msg.Image, msg.DefaultResult);
                } catch {
                } finally {
                    MessageBox.ReleaseHook();
                }
             }));
            return true;
        }
    }
}
