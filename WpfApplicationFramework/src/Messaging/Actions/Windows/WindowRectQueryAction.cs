namespace WpfApplicationFramework.Messaging.Actions.Windows
{
    using System.Windows;
    using System.Windows.Interactivity;
    using WpfApplicationFramework.Messaging.Message.Windows;

    /// <summary>
    /// Interaction logic for <see cref="WindowRectQueryAction"/>.
    /// </summary>
    public class WindowRectQueryAction : InteractionMessageAction<FrameworkElement>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="WindowRectQueryAction"/> class.
        /// </summary>
        public WindowRectQueryAction() : base()
        {
        }

        /// <summary>
        /// Invokes the action.
        /// </summary>
        /// <param name="message">InteractionMessage param.</param>
        /// <returns>true if the window bounds were stored in the message.</returns>
        protected override bool InvokeAction(InteractionMessage message)
        {
            WindowRectQueryMessage windowMessage = message as WindowRectQueryMessage;
            if (windowMessage == null)
            {
                return false;
            }

            Window window = Window.GetWindow(AssociatedObject);
            if (window == null)
            {
                return false;
            }

            windowMessage.Bounds = new Rect(window.Left, window.Top, window.ActualWidth, window.ActualHeight);

            return true;
        }
    }
}
