/*
 * Runs a WaitMessage's Execute delegate inside a modal WaitDialog owned by the window containing
 * the associated element. The message's caption, placement and thread settings are copied onto the
 * dialog, and any failure from Execute reaches the caller once the dialog closes.
 */
using System.Runtime.ExceptionServices;
using System.Windows;
using System.Windows.Interactivity;
using System.Windows.Controls;
using WpfApplicationFramework.View;
using WpfApplicationFramework.Messaging;
using WpfApplicationFramework.Messaging.Message;

namespace WpfApplicationFramework.Messaging.Actions
{
	public class WaitDialogAction : InteractionMessageAction<FrameworkElement>
	{
		// Methods
		public WaitDialogAction()
		{
		}

		protected override bool InvokeAction(InteractionMessage message)
		{
			WaitMessage wait = message as WaitMessage;
			if (wait == null)
				return false;
			if (wait.Execute == null)
				return false;

			Window owner = Window.GetWindow(this.AssociatedObject);
			WaitDialog dlg = new WaitDialog(owner)
			{
				Title = wait.Caption,
				ShowInTaskbar = wait.ShowInTaskbar,
				WindowStartupLocation = wait.StartupLocation,
				OwnerWindowBounds = wait.OwnerWindowBounds,
				PositionOffset = wait.PositionOffset,
				Text = wait.Text,
				Execute = wait.Execute,
				ExecuteParameter = wait.ExecuteParameter,
				ThreadApartmentState = wait.ThreadApartmentState,
			};
			dlg.ShowDialog();
			// ExceptionDispatchInfo rethrows the stored exception with its original stack trace
			// rather than starting a new one here.
			if (dlg.ExecuteException != null)
				ExceptionDispatchInfo.Capture(dlg.ExecuteException).Throw();
			return true;
		}
	}
}
