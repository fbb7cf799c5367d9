/*
 * Handles confirmation messages by showing a message box owned by the window that hosts the
 * associated element, and hands the chosen result back as the message's Response.
 */
using System.Windows;
using WpfApplicationFramework.Messaging.Message;

namespace WpfApplicationFramework.Messaging.Actions
{
	public class ConfirmationDialogAction : InteractionMessageAction<FrameworkElement>
	{
		public ConfirmationDialogAction()
		{
		}

		protected override bool InvokeAction(InteractionMessage message)
		{
			var msg = message as ConfirmationMessage;
			if (msg == null)
			{
				return false;
			}
			msg.Response = View.MessageBox.Show(Window.GetWindow(this.AssociatedObject), msg.Text, msg.Caption, msg.Button, msg.Image, msg.DefaultResult);
			return true;
		}
	}
}
