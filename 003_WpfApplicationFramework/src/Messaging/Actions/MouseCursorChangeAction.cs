using System.Windows;
using System.Windows;

namespace WpfApplicationFramework.Messaging.Actions
{
    /// <summary>
    /// A action that change the mouse curosr to specified.
    /// The action is executing with thread of message publisher.
    /// <see cref="WpfApplicationFramework.Messaging.InteractionMessageAction"/>
    /// </summary>
	public class MouseCursorChangeAction : InteractionMessageAction<FrameworkElement>
    {
		/// <summary>
		/// Initializes a new instance of the <see cref="MouseCursorChangeAction"/> class.
		/// </summary>
		public MouseCursorChangeAction()
        {
        }

		/// <summary>
		/// If the provided message is the acceptable type, this method execute the action.
		/// </summary>
		/// <param name="message">The message.</param>
		/// <returns>
		/// If the provided message is the acceptable type and the action was executed, the method returns true.
		/// Otherwise, returns false.
		/// </returns>
        protected override bool InvokeAction(InteractionMessage message)
        {
            var msg = message as WpfApplicationFramework.Messaging.Message.MouseCursorChangeMessage;
            if (msg == null)
                return false;

            var wnd = Window.GetWindow(this.AssociatedObject);
            if (wnd == null)
                return false;
            msg.OldCursor = wnd.Cursor;
            wnd.Cursor = msg.Cursor;
            
            return true;
        }
    }
}
