/*
 * Handles window foreground messages by bringing the message's window to the foreground.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using WpfApplicationFramework.Messaging.Message.Windows;

namespace WpfApplicationFramework.Messaging.Actions.Windows
{
    public class WindowForegroundAction : InteractionMessageAction<FrameworkElement>
    {
        public WindowForegroundAction()
        { }

        protected override bool InvokeAction(InteractionMessage message)
        {
            WindowForegroundMessage m = message as WindowForegroundMessage;
            if (m == null || m.Window == null)
                return false;

            SetForegroundWindow(m.Window.Handle);
            return true;
        }

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        static extern bool SetForegroundWindow(IntPtr hWnd);
    }
}
