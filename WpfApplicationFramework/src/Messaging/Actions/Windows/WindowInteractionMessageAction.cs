using System;
using System.Windows;
using System.Windows.Interactivity;
using WpfApplicationFramework.Messaging.Message.Windows;

namespace WpfApplicationFramework.Messaging.Actions.Windows
{
    /// <summary>
    /// Represents an interaction message action that handles a window command.
    /// </summary>
    public class WindowInteractionMessageAction : InteractionMessageAction<FrameworkElement>
    {
        /// <summary>
        /// Initializes the <see cref="WindowInteractionMessageAction"/> class.
        /// </summary>
        public WindowInteractionMessageAction()
        { }

        /// <summary>
        /// Invokes an action and handles a <see cref="InteractionMessage"/> request.
        /// </summary>
        /// <param name="message">A message sent by being handled <see cref="InteractionMessageAction"/>.</param>
        /// <returns>True if the <paramref name="message"/> was correctly handled, otherwise false.</returns>
        protected override bool InvokeAction(InteractionMessage message)
        {
            WindowActionMessage m = message as WindowActionMessage;

            if (m == null)
                return false;
            
            Window window = Window.GetWindow(this.AssociatedObject);
            if (window == null) return false;

            switch (m.Action)
            {
                case WindowAction.Close:
                    window.Close();
                    break;

                case WindowAction.Maximize:
                    window.WindowState = WindowState.Maximized;
                    break;

                case WindowAction.Minimize:
                    window.WindowState = WindowState.Minimized;
                    break;

                case WindowAction.Normalize:
                    window.WindowState = WindowState.Normal;
                    break;

                case WindowAction.Activate:
                    window.Activate();
                    break;

                case WindowAction.Hide:
                    window.Hide();
                    break;

                case WindowAction.Show:
                    if (window.Visibility == Visibility.Hidden)
                        window.Show();
                    break;
            }

            if (m.Style != null)
                window.WindowStyle = m.Style.Value;

            if (m.ResizeMode != null)
                window.ResizeMode = m.ResizeMode.Value;

            return true;
        }
    }
}
