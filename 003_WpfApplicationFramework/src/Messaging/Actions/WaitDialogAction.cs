/*
 * Handles a WaitMessage by showing a modal WaitDialog owned by the window that hosts the
 * associated element. It copies the message's caption, placement, text, work delegate, parameter
 * and apartment state onto the dialog. Once the dialog closes, it rethrows any exception that work
 * raised.
 */
using System.Runtime.ExceptionServices;
using System.Windows;
using WpfApplicationFramework.Messaging.Message;
using WpfApplicationFramework.View;

namespace WpfApplicationFramework.Messaging.Actions
{
    public class WaitDialogAction
        : InteractionMessageAction<FrameworkElement>
    {
        #region Constructors

        public WaitDialogAction()
        {
        }

        #endregion

        #region Methods

        #region Protected Methods

        protected override bool InvokeAction(InteractionMessage message)
        {
            var msg = message as WaitMessage;
            // Any other message type, or a wait message with no work to run, is reported as not
            // handled and no dialog is shown.
            if (msg == null) return false;
            if (msg.Execute == null) return false;

            var owner = Window.GetWindow(AssociatedObject);

            var view = new WaitDialog(owner)
                           {
                               Title = msg.Caption,
                               ShowInTaskbar = msg.ShowInTaskbar,
                               WindowStartupLocation = msg.StartupLocation,
                               OwnerWindowBounds = msg.OwnerWindowBounds,
                               PositionOffset = msg.PositionOffset,
                               Text = msg.Text,
                               Execute = msg.Execute,
                               ExecuteParameter = msg.ExecuteParameter,
                               ThreadApartmentState = msg.ThreadApartmentState
                           };
            view.ShowDialog();
            if (view.ExecuteException != null)
                ExceptionDispatchInfo.Capture(view.ExecuteException).Throw();

            return true;
        }

        #endregion

        #endregion
    }
}
