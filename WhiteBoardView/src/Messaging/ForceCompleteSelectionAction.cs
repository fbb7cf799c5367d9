/*
 * Handles a ForceCompleteSelectionMessage by having the main window's drawing form complete the
 * selection for the message's pen ID; any other message returns false.
 */
using System.Windows;

using WhiteBoard.Model.DrawingObject;
using WhiteBoard.View.Resource.String;
using WpfApplicationFramework.Messaging;
using WpfApplicationFramework.Messaging.Message.IO;

namespace WhiteBoard.View.Messaging
{
	class ForceCompleteSelectionAction : InteractionMessageAction<MainWindow>
	{
		protected override bool InvokeAction(InteractionMessage message)
		{
			ForceCompleteSelectionMessage msg = message as ForceCompleteSelectionMessage;
			if (msg == null)
				return false;

			this.AssociatedObject.DrawingForm.ForceCompleteSelection(msg.PenID);

			return true;
		}
	}
}
