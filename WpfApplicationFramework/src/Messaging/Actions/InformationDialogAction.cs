/*
 * Handles information messages by showing a message box with an OK button, owned by the window
 * that hosts the associated element.
 */
using System.Windows;
using WpfApplicationFramework.Messaging.Message;

namespace WpfApplicationFramework.Messaging.Actions
{
	public class InformationDialogAction : InteractionMessageAction<FrameworkElement>
	{
		public InformationDialogAction()
		{
		}

		protected override bool InvokeAction(InteractionMessage message)
		{
			var msg = message as InformationMessage;
			if (msg == null)
			{
				return false;
			}
			View.MessageBox.Show(Window.GetWindow(this.AssociatedObject), msg.Text, msg.Caption, MessageBoxButton.OK, msg.Image);
			return true;
		}
	}
}
