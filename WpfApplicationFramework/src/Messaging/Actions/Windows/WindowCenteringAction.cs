/*
 * Handles a WindowCenteringMessage by centring the message's window on the window that hosts the
 * associated element.
 */
using System;
using System.Windows;

using WpfApplicationFramework.Messaging.Message;
using WpfApplicationFramework.Messaging.Message.Windows;
using WpfApplicationFramework.View.Helper;

namespace WpfApplicationFramework.Messaging.Actions.Windows
{
    public class WindowCenteringAction : InteractionMessageAction<FrameworkElement>
    {
        #region コンストラクタ

        public WindowCenteringAction()
        {
        }

        #endregion

        #region InvokeAction

        /// <summary>
        /// Returns false and leaves Response untouched when the message is another type, carries no
        /// window or a zero handle, or when the associated element has no host window or that
        /// window has no handle. Only the successful path writes Response from CenterWindow.
        /// </summary>
        protected override bool InvokeAction( InteractionMessage message )
        {
            WindowCenteringMessage m = message as WindowCenteringMessage;
            if ( m == null )
            {
                return false;
            }

            if ( m.Window == null || m.Window.Handle == IntPtr.Zero )
            {
                return false;
            }

            Window owner = Window.GetWindow( AssociatedObject );
            if ( owner == null )
            {
                return false;
            }

            var win32Window = new Win32Window( owner );
            if ( win32Window.Handle == IntPtr.Zero )
            {
                return false;
            }

            m.Response = m.Window.CenterWindow( win32Window );
            return true;
        }

        #endregion
    }
}
