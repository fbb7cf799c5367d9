/*
 * Handles a cursor-change message by swapping the cursor of the window that contains the
 * associated element, and hands the previous cursor back on the message.
 */
namespace WpfApplicationFramework.Messaging.Actions  
{  
    using System.Windows;  
    using WpfApplicationFramework.Messaging.Message;  
  
    /// <summary>  
    /// An action that handles MouseCursorChangeMessage.  
    /// </summary>  
    public class MouseCursorChangeAction :  
        InteractionMessageAction<FrameworkElement>  
    {  
        #region Constructors  
  
        #region Constructor(s)  
  
        /// <summary>  
        /// Initializes a new instance of the MouseCursorChangeAction class.  
        /// </summary>  
        public MouseCursorChangeAction()  
        {  
        }  
        #endregion Constructor(s)  
  
        #endregion Constructors  
  
        #region Methods  
  
        #region Protected Methods  
  
        protected override bool InvokeAction(InteractionMessage message)  
        {  
            MouseCursorChangeMessage mouseMessage =  
                message as MouseCursorChangeMessage;  
            // Returning false reports that this action did not handle the message; any other
            // message type is ignored.
            if (mouseMessage == null)  
            {  
                return false;  
            }  
  
            Window targetWindow = Window.GetWindow(this.AssociatedObject);  
            if (targetWindow == null)  
            {  
                return false;  
            }  
            // OldCursor is captured before the assignment, so it holds the cursor that was
            // showing, which may be null if the window never had one set.
            mouseMessage.OldCursor = targetWindow.Cursor;  
            targetWindow.Cursor = mouseMessage.Cursor;  
            return true;  
        }  
        #endregion Protected Methods  
  
        #endregion Methods  
    }  
}
