/*
 * Closes the main window's drawing form on the form's own thread through Invoke, setting
 * ForceClose before calling Close.
 */
using System;
using WpfApplicationFramework.Messaging;

namespace WhiteBoard.View.Messaging
{
	class WindowCloseAction : InteractionMessageAction<MainWindow>
	{
		public WindowCloseAction()
		{

		}

		protected override bool InvokeAction(InteractionMessage message)
		{
			WindowCloseMessage msg = message as WindowCloseMessage;
			if (msg == null)
				return false;

			DrawingForm form = AssociatedObject.DrawingForm;
			form.Invoke(new Action(() => {
				form.ForceClose = true;
				form.Close();
			}));

			return true;
		}
	}
}
