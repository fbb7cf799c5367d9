using System;
using System.Linq;
using System.Windows;
using System.Windows.Interactivity;
using Forms = System.Windows.Forms;
using System.Runtime.InteropServices;

namespace WpfApplicationFramework.Messaging.Actions.IO
{
    /// <summary>
    /// Represents an interaction-message action that actualizes a selection dialog.
    /// </summary>
    public abstract class SelectionDialogAction : InteractionMessageAction<FrameworkElement>
    {
        private static IntPtr _hwnd = IntPtr.Zero;
        private static IntPtr _hook = IntPtr.Zero;
        private static Win32API.HOOKPROC _hookProc = null;

        /// <summary>
        /// Initializes the <see cref="SelectionDialogAction"/> class.
        /// </summary>
        public SelectionDialogAction()
        { }

        /// <summary>
        /// Gets or sets the display position of a dialog.
        /// </summary>
        public static Point? DisplayPosition { get; set; }

        /// <summary>
        /// Sets a callback function that pass the handle care and move the position of a dialog.
        /// </summary>
        /// <param name="hwnd">The window handle.</param>
        protected static void SetHook(IntPtr hwnd)
        {
            ReleaseHook();

            IntPtr hInstance = Win32API.GetWindowLong(hwnd, Win32API.GWL_HINSTANCE);
            IntPtr threadId = Win32API.GetCurrentThreadId();

            _hookProc = new Win32API.HOOKPROC(HookProc);
            _hook = Win32API.SetWindowsHookEx(Win32API.WH_CALLWNDPROCRET, _hookProc, hInstance, threadId);
        }

        /// <summary>
        /// Releases the callback function.
        /// </summary>
        protected static void ReleaseHook()
        {
            // The hook goes whether or not the dialog's window was seen, so no hook outlives its delegate.
            if (_hook != IntPtr.Zero)
            {
                Win32API.UnhookWindowsHookEx(_hook);

                _hook = IntPtr.Zero;
                _hookProc = null;
            }
            _hwnd = IntPtr.Zero;
        }

        /// <summary>
        /// A callback function that pass the handle care and move the position of a dialog.
        /// </summary>
        /// <param name="nCode">The hook code. 
        /// WH_CALLWNDPROCRET hook procedures must process the message if the code argument is greater than or equal to zero.
        /// </param>
        /// <param name="wParam">If the message was sent by the current process using the SendMessage function, 
        /// the wParam parameter is nonzero if the message is processed and zero if it is not. 
        /// If the message was not sent by the current process, wParam is zero.
        /// </param>
        /// <param name="lParam">A pointer to a CWPRETSTRUCT structure that contains details about the message.
        /// </param>
        /// <returns>The value returned by the next hook procedure in the chain.</returns>
        private static IntPtr HookProc(int nCode, IntPtr wParam, IntPtr lParam)
        {
            if (nCode >= Win32API.HC_ACTION)
            {
                Win32API.CWPRETSTRUCT msg = (Win32API.CWPRETSTRUCT)Marshal.PtrToStructure(lParam, typeof(Win32API.CWPRETSTRUCT));
                
                if (msg.message == Win32API.WM_CREATE)
                {
                    if (_hwnd == IntPtr.Zero)
                        _hwnd = msg.hwnd;
                }
                else if (msg.message == Win32API.WM_SHOWWINDOW)
                {
                    if (_hwnd == msg.hwnd)
                    {
                        if (DisplayPosition != null)
                        {
                            Win32API.RECT windowRect;
                            Win32API.GetWindowRect(msg.hwnd, out windowRect);

                            var desktopRect = Forms.Screen.PrimaryScreen.Bounds;

                            var pt = DisplayPosition.Value;
                            pt.X = Math.Min(Math.Max(pt.X, 0), desktopRect.Right - 10 - windowRect.Width);
                            pt.Y = Math.Min(Math.Max(pt.Y, 0), desktopRect.Bottom - 10 - windowRect.Height);
                            
                            Win32API.SetWindowPos(msg.hwnd, 0, (int)pt.X, (int)pt.Y, 0, 0, Win32API.SWP_NOSIZE | Win32API.SWP_NOZORDER | Win32API.SWP_NOACTIVATE);
                        }
                    }
                }
            }
            return Win32API.CallNextHookEx(_hook, nCode, wParam, lParam);
        }

        /// <summary>
        /// Defines to Windows API.
        /// </summary>
        private static class Win32API
        {
            /// <summary>
            /// WM_CREATE message
            /// </summary>
            public const uint WM_CREATE = 0x0001;

            /// <summary>
            /// WM_DESTROY message
            /// </summary>
            public const uint WM_DESTROY = 0x0002;

            /// <summary>
            /// WM_MOVE message
            /// </summary>
            public const uint WM_MOVE = 0x0003;

            /// <summary>
            /// WM_SIZE message
            /// </summary>
            public const uint WM_SIZE = 0x0005;

            /// <summary>
            /// WM_ACTIVATE message
            /// </summary>
            public const uint WM_ACTIVATE = 0x0006;

            /// <summary>
            /// WM_CLOSE message
            /// </summary>
            public const uint WM_CLOSE = 0x0010;

            /// <summary>
            /// WM_NOTIFY message
            /// </summary>
            public const uint WM_NOTIFY = 0x004E;

            /// <summary>
            /// WM_SHOWWINDOW message
            /// </summary>
            public const uint WM_SHOWWINDOW = 0x0018;

            /// <summary>
            /// The window's application instance handle.
            /// </summary>
            public const int GWL_HINSTANCE = -6;

            /// <summary>
            /// A CBT hook procedure receives window management notifications before they are processed.
            /// </summary>
            public const int WH_CBT = 5;

            /// <summary>
            /// A hook procedure that monitors messages after they have been processed by the destination window procedure.
            /// </summary>
            public const int WH_CALLWNDPROCRET = 12;

            /// <summary>
            /// HCBT_ACTIVATE
            /// </summary>
            public const int HCBT_ACTIVATE = 5;

            /// <summary>
            /// HC_ACTION
            /// </summary>
            public const int HC_ACTION = 0;

            /// <summary>
            /// SWP_NOSIZE
            /// </summary>
            public const int SWP_NOSIZE = 1;

            /// <summary>
            /// SWP_NOZORDER
            /// </summary>
            public const int SWP_NOZORDER = 4;

            /// <summary>
            /// SWP_NOACTIVATE
            /// </summary>
            public const int SWP_NOACTIVATE = 16;

            // 共通ダイアログの通知コード
            /// <summary>
            /// CDN_FIRST
            /// </summary>
            public const int CDN_FIRST = -601;

            /// <summary>
            /// CDN_LAST
            /// </summary>
            public const int CDN_LAST = -699;

            /// <summary>
            /// This notification code is sent when a file dialog box is first created and before it is displayed.
            /// </summary>
            public const int CDN_INITDONE = (CDN_FIRST - 0x0000);

            /// <summary>
            /// CDN_SELCHANGE
            /// </summary>
            public const int CDN_SELCHANGE = (CDN_FIRST - 0x0001);

            /// <summary>
            /// CDN_FOLDERCHANGE
            /// </summary>
            public const int CDN_FOLDERCHANGE = (CDN_FIRST - 0x0002);

            /// <summary>
            /// CDN_SHAREVIOLATION
            /// </summary>
            public const int CDN_SHAREVIOLATION = (CDN_FIRST - 0x0003);

            /// <summary>
            /// CDN_HELP
            /// </summary>
            public const int CDN_HELP = (CDN_FIRST - 0x0004);

            /// <summary>
            /// CDN_FILEOK
            /// </summary>
            public const int CDN_FILEOK = (CDN_FIRST - 0x0005);

            /// <summary>
            /// This notification code is sent when the user chooses a different file type from the file type drop-down list box.
            /// </summary>
            public const int CDN_TYPECHANGE = (CDN_FIRST - 0x0006);

            /// <summary>
            /// CDN_INCLUDEITEM
            /// </summary>
            public const int CDN_INCLUDEITEM = (CDN_FIRST - 0x0007);

            /// <summary>
            /// Retrieves information about the specified window.
            /// </summary>
            /// <param name="hWnd">A handle to the window and,indirectly, 
            /// the class to which the window belongs.
            /// </param>
            /// <param name="nIndex">The zero-based offset to the value to be retrieved.
            /// </param>
            /// <returns>If the function succeeds, the return value is the requested 32-bit value.
            /// If the function fails, the return value is 0.
            /// </returns>
            [DllImport("user32.dll", SetLastError = false)]
            public static extern IntPtr GetWindowLong(IntPtr hWnd, int nIndex);

            /// <summary>
            /// Retrieves the thread identifier of the calling thread.
            /// </summary>
            /// <returns>The thread identifier of the calling thread.</returns>
            [DllImport("kernel32.dll")]
            public static extern IntPtr GetCurrentThreadId();

            /// <summary>
            /// Installs an application-defined hook procedure into a hook chain.
            /// </summary>
            /// <param name="idHook">The type of hook procedure to be installed.
            /// </param>
            /// <param name="lpfn">A pointer to the hook procedure.
            /// </param>
            /// <param name="hInstance">A handle to the DLL containing the hook procedure pointed to by the lpfn parameter.
            /// </param>
            /// <param name="threadId">The identifier of the thread with which the hook procedure is to be associated.
            /// </param>
            /// <returns>If the function succeeds, the return value is the handle of the hook procedure.
            /// If the function fails, the return value is NULL.
            /// </returns>
            [DllImport("user32.dll")]
            public static extern IntPtr SetWindowsHookEx(int idHook, HOOKPROC lpfn, IntPtr hInstance, IntPtr threadId);

            /// <summary>
            /// Removes a hook procedure installed in a hook chain by the SetWindowsHookEx function.
            /// </summary>
            /// <param name="hHook">A handle to the hook to be removed.
            /// </param>
            /// <returns>If the function succeeds, the return value is true.
            /// If the function fails, the return value is false.
            /// </returns>
            [DllImport("user32.dll")]
            public static extern bool UnhookWindowsHookEx(IntPtr hHook);

            /// <summary>
            /// Passes the hook information to the next hook procedure in the current hook chain.
            /// </summary>
            /// <param name="hHook">This parameter is ignored.</param>
            /// <param name="nCode">The hook code passed to the current hook procedure.</param>
            /// <param name="wParam">The wParam value passed to the current hook procedure.</param>
            /// <param name="lParam">The lParam value passed to the current hook procedure.</param>
            /// <returns>This value is returned by the next hook procedure in the chain.</returns>
            [DllImport("user32.dll")]
            public static extern IntPtr CallNextHookEx(IntPtr hHook, int nCode, IntPtr wParam, IntPtr lParam);

            /// <summary>
            /// It changes the size, position, and Z order of child, pop-up,
            /// or top-level windows. 
            /// </summary>
            /// <param name="hWnd">Handle to the window.</param>
            /// <param name="hWndInsertAfter">Handle to the window to precede 
            /// the positioned window in the Z-order.</param>
            /// <param name="X">Specifies the new position of the left side of the window, in client coordinates.</param>
            /// <param name="Y">Specifies the new position of the top of the window, in client coordinates.</param>
            /// <param name="cx">Specifies the new width of the window, in pixels.</param>
            /// <param name="cy">Specifies the new height of the window, in pixels.</param>
            /// <param name="uFlags">Flags of the position of a window.</param>
            /// <returns>true if the function succeeds.</returns>
            [DllImport("user32.dll")]
            public static extern bool SetWindowPos(IntPtr hWnd, int hWndInsertAfter, int X, int Y, int cx, int cy, uint uFlags);

            /// <summary>
            /// The MoveWindow function changes the position and dimensions of the specified window.
            /// </summary>
            /// <param name="hWnd">A handle to the window.</param>
            /// <param name="X">The new position of the left side of the window.</param>
            /// <param name="Y">The new position of the top of the window.</param>
            /// <param name="nWidth">The new width of the window.</param>
            /// <param name="nHeight">The new height of the window.</param>
            /// <param name="bRepaint">Indicates whether the window is to be repainted.</param>
            /// <returns>If the function succeeds, the return value is nonzero.</returns>
            [DllImport("user32.dll")]
            public static extern int MoveWindow(IntPtr hWnd, int X, int Y, int nWidth, int nHeight, bool bRepaint);

            /// <summary>
            /// Retrieves the dimensions of the bounding rectangle of the specified window. 
            /// The dimensions are given in screen coordinates that are relative to the upper-left corner of the screen.
            /// </summary>
            /// <param name="hWnd">A handle to the window.</param>
            /// <param name="lpRect">A pointer to a RECT structure that receives the screen coordinates of the upper-left and lower-right corners of the window.</param>
            /// <returns>If the function succeeds, the return value is nonzero.</returns>
            [DllImport("user32.dll")]
            public static extern bool GetWindowRect(IntPtr hWnd, out RECT lpRect);

            /// <summary>
            /// Retrieves a handle to the desktop window. The desktop window covers the entire screen.
            /// The desktop window is the area on top of which other windows are painted.
            /// </summary>
            /// <returns>The return value is a handle to the desktop window.</returns>
            [DllImport("user32.dll")]
            public static extern IntPtr GetDesktopWindow();

            /// <summary>
            /// Sends the specified message to a window or windows.
            /// </summary>
            /// <param name="hWnd">A handle to the window whose window procedure will receive the message. 
            /// If this parameter is HWND_BROADCAST, the message will be sent to all top-level windows in the system, 
            /// including disabled or invisible unowned windows, overlapped windows, and pop-up windows; 
            /// but the message will not be sent to child windows.
            /// </param>
            /// <param name="uMsg">The message to be sent.</param>
            /// <param name="wParam">Additional message-specific information.</param>
            /// <param name="lParam">Additional message-specific information.</param>
            /// <returns>The return value specifies the result of the message processing; 
            /// it depends on the message sent.
            /// </returns>
            [DllImport("user32.dll", CharSet = CharSet.Auto)]
            public static extern IntPtr SendMessage(IntPtr hWnd, uint uMsg, IntPtr wParam, IntPtr lParam);
            
            /// <summary>
            /// The RECT structure defines the coordinates of the upper-left and lower-right corners of a rectangle.
            /// </summary>
            public struct RECT
            {
                /// <summary>
                /// Initializes the struct.
                /// </summary>
                /// <param name="left">The x-coordinates are relative to the origin.</param>
                /// <param name="top">The y-coordinates are relative to the origin.</param>
                /// <param name="right">The x-coordinates are relative to the origin.</param>
                /// <param name="bottom">The y-coordinates are relative to the origin.</param>
                public RECT(int left, int top, int right, int bottom)
                {
                    this.Left = left;
                    this.Top = top;
                    this.Right = right;
                    this.Bottom = bottom;
                }

                /// <summary>
                /// The x-coordinate of the upper-left corner of the rectangle.
                /// </summary>
                public int Left;

                /// <summary>
                /// The y-coordinate of the upper-left corner of the rectangle.
                /// </summary>
                public int Top;

                /// <summary>
                /// The x-coordinate of the lower-right corner of the rectangle.
                /// </summary>
                public int Right;

                /// <summary>
                /// The y-coordinate of the lower-right corner of the rectangle.
                /// </summary>
                public int Bottom;
                
                /// <summary>
                /// Gets the width of the rectangle.
                /// </summary>
                public int Width { get { return this.Right - this.Left; } }

                /// <summary>
                /// Gets the height of the rectangle.
                /// </summary>
                public int Height { get { return this.Bottom - this.Top; } }
            }

            /// <summary>
            /// The CWPRETSTRUCT structure contains information about 
            /// a message sent to a window procedure .
            /// </summary>
            public struct CWPRETSTRUCT
            {
                /// <summary>
                /// The return value of the window procedure that processed the message specified by the message parameter.
                /// </summary>
                public IntPtr lResult;

                /// <summary>
                /// If the message was sent by the current process, it is nonzero; 
                /// otherwise, it is zero.
                /// </summary>
                public IntPtr lParam;

                /// <summary>
                /// Additional information about the message.
                /// The exact meaning depends on the value of the message member.
                /// </summary>
                public IntPtr wParam;

                /// <summary>
                /// The message.
                /// </summary>
                public uint message;

                /// <summary>
                /// A handle to the window procedure that received the message.
                /// </summary>
                public IntPtr hwnd;
            }

            /// <summary>
            /// An application-defined or library-defined callback function used with the SetWindowsHookEx function. 
            /// </summary>
            /// <param name="nCode">The hook code.</param>
            /// <param name="wParam">The wParam value passed to the hook procedure.</param>
            /// <param name="lParam">The lParam value passed to the hook procedure.</param>
            /// <returns>The result of the hook procedure.</returns>
            public delegate IntPtr HOOKPROC(int nCode, IntPtr wParam, IntPtr lParam);
            
            /// <summary>
            /// The NMHDR structure contains information about a notification message.
            /// </summary>
            public struct NMHDR
            {
                /// <summary>
                /// A window handle to the control sending the message.
                /// </summary>
                public IntPtr hwndFrom;

                /// <summary>
                /// An identifier of the control sending the message.
                /// </summary>
                public IntPtr idFrom;

                /// <summary>
                /// The notification code.
                /// </summary>
                public int code;
            }
        }
    }
}
