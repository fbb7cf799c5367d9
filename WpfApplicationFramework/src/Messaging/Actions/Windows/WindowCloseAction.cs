using System.Windows;
using System.Windows.Interactivity;
using WpfApplicationFramework.Messaging.Message.Windows;

namespace WpfApplicationFramework.Messaging.Actions.Windows
{
    /// <summary>
    /// Represents an interaction message action that handles a window command.
    /// </summary>
    public class WindowCloseAction : InteractionMessageAction<FrameworkElement>
    {
        /// <summary>
        /// Initializes the <see cref="WindowCloseAction"/> class.
        /// </summary>
        public WindowCloseAction()
        { }

        /// <summary>
        /// Invokes an action and handles a <see cref="InteractionMessage"/> request.
        /// </summary>
        /// <param name="message">A message sent by being handled <see cref="InteractionMessageAction"/>.</param>
        /// <returns>True if the <paramref name="message"/> was correctly handled, otherwise false.</returns>
        protected override bool InvokeAction(InteractionMessage message)
        {
            WindowCloseMessage m = message as WindowCloseMessage;

            if (m == null)
                return false;

            Window window = Window.GetWindow(this.AssociatedObject);
            if (window != null)
            {
                try
                {
                    window.DialogResult = m.DialogResult;
                }
                catch (System.InvalidOperationException)
                {
                    // The window was not shown as a dialog; it is closed below.
                }
                window.Close();
            }

            return true;
        }
    }
}
