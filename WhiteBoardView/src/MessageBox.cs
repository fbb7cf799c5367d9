/*
 * Shows a WPF message box and moves it to a chosen or clamped screen position, using a Win32
 * call-return hook on the calling thread. Each Show call hides three MainWindow panels and closes
 * any earlier box. It installs the hook when an owner is given, calls the WPF box, then releases
 * the hook and restores the panels in a finally block. While the box is open, HookProc records the
 * box's handle from the first WM_CREATE. It places the box on WM_SHOWWINDOW and pulls it back on
 * screen on WM_DISPLAYCHANGE. The static handle fields are shared state, so the class supports one
 * box at a time.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Forms;
using Forms = System.Windows.Forms;
using Point = System.Windows.Point;

namespace WhiteBoard.View
{
    /// <summary>
    /// Static-only wrapper. Handle fields persist between calls, and Show resets them through
    /// Close, SetHook and ReleaseHook in that order.
    /// </summary>
    public sealed class MessageBox
    {
        /// <summary>
        /// P/Invoke declarations and Win32 constants used by the hook and the window placement
        /// code.
        /// </summary>
        private static class Win32API
        {
            /// <summary>
            /// Window message identifiers. HookProc reacts to WM_CREATE, WM_SHOWWINDOW and
            /// WM_DISPLAYCHANGE.
            /// </summary>
            public const uint WM_CREATE = 0x0001;
            public const uint WM_DESTROY = 0x0002;
            public const uint WM_ACTIVATE = 0x0006;
            public const uint WM_CLOSE = 0x0010;
            public const uint WM_SHOWWINDOW = 0x0018;
            public const uint WM_DISPLAYCHANGE = 0x007e;

            public const int GWL_HINSTANCE = -6;
            public const int WH_CBT = 5;		// CBT(Computer Based Training)
            /// <summary>
            /// Hook type passed to SetWindowsHookEx in SetHook. It delivers each message after the
            /// window procedure has handled it, as a CWPRETSTRUCT.
            /// </summary>
            public const int WH_CALLWNDPROCRET = 12;
            public const int HCBT_ACTIVATE = 5;
            public const int HC_ACTION = 0;

            /// <summary>
            /// Flags combined in the SetWindowPos calls so that only the position changes. Size,
            /// z-order and activation stay as they are.
            /// </summary>
            public const int SWP_NOSIZE = 0x0001;		// don't change the size of the window
            public const int SWP_NOZORDER = 0x0004;		// don't change the Z order of the window
            public const int SWP_NOACTIVATE = 0x0010;

            #region RECTæ§é ä½
            /// <summary>
            /// Field order matches the native RECT, so GetWindowRect can fill it directly through
            /// the out parameter.
            /// </summary>
            public struct RECT
            {
                public int Left;
                public int Top;
                public int Right;
                public int Bottom;

                public RECT(int left, int top, int right, int bottom)
                {
                    Left = left;
                    Top = top;
                    Right = right;
                    Bottom = bottom;
                }

                /// <summary>
                /// Derived from the edges. For example, Left 100 and Right 400 give a Width of 300.
                /// </summary>
                public int Width
                {
                    get { return Right - Left; }
                }

                public int Height
                {
                    get { return Bottom - Top; }
                }
            }
            #endregion

            #region CWPRETSTRUCTæ§é ä½
            /// <summary>
            /// Native layout of the data a WH_CALLWNDPROCRET hook receives through lParam. HookProc
            /// reads it with Marshal.PtrToStructure, so field order must not change.
            /// </summary>
            public struct CWPRETSTRUCT
            {
                public IntPtr lResult;
                public IntPtr lParam;
                public IntPtr wParam;
                public uint message;
                public IntPtr hwnd;
            }
            #endregion

            #region HOOKPROCå§æ°
            /// <summary>
            /// Signature SetWindowsHookEx calls back into. An instance must stay referenced while
            /// the hook is installed.
            /// </summary>
            public delegate IntPtr HOOKPROC(int nCode, IntPtr wParam, IntPtr lParam);
            #endregion

            [DllImport("user32.dll", EntryPoint="GetWindowLong")]
            public static extern IntPtr GetWindowLong(IntPtr hWnd, int nIndex);

            [DllImport("kernel32.dll", EntryPoint="GetCurrentThreadId")]
            public static extern IntPtr GetCurrentThreadId();

            [DllImport("user32.dll", EntryPoint = "SetWindowsHookEx")]
            public static extern IntPtr SetWindowsHookEx(int idHook, HOOKPROC lpfn, IntPtr hInstance, IntPtr threadId);

            [DllImport("user32.dll", EntryPoint = "UnhookWindowsHookEx")]
            public static extern bool UnhookWindowsHookEx(IntPtr hHook);

            [DllImport("user32.dll", EntryPoint = "CallNextHookEx")]
            public static extern IntPtr CallNextHookEx(IntPtr hHook, int nCode, IntPtr wParam, IntPtr lParam);

            [DllImport("user32.dll", EntryPoint="SetWindowPos")]
            public static extern bool SetWindowPos(IntPtr hWnd,			// window handle
                                                int hWndInsertAfter,    // placement-order handle
                                                int X,					// horizontal position
                                                int Y,					// vertical position
                                                int cx,					// width
                                                int cy,					// height
                                                uint uFlags				// window positioning flags
                                                );

            [DllImport("user32.dll", EntryPoint="MoveWindow")]
            public static extern int MoveWindow(
                IntPtr	hWnd,			// handle to window
                int	X,				// horizontal position
                int	Y,				// vertical position
                int	nWidth,			// width
                int	nHeight,		// height
                bool	bRepaint		// repaint flag
                );

            [DllImport("user32.dll", EntryPoint="GetWindowRect")]
            public static extern bool GetWindowRect(IntPtr hWnd, out RECT lpRect);

            [DllImport("user32.dll", EntryPoint = "GetDesktopWindow")]
            public static extern IntPtr GetDesktopWindow();

            [DllImport("user32.dll", EntryPoint = "DestroyWindow")]
            public static extern bool DestroyWindow(IntPtr hWnd);

            [DllImport("user32.dll", CharSet = CharSet.Auto)]
            public static extern IntPtr SendMessage(IntPtr hWnd, uint uMsg, IntPtr wParam, IntPtr lParam);
        }

        #region publicå®£è¨
        /// <summary>
        /// Used when Show gets a null caption. If this is also null, the caption becomes an empty
        /// string.
        /// </summary>
        public static string DefaultCaption { get; set; }

        /// <summary>
        /// Top-left screen position for the box. When null, the box is centred over the owner. It
        /// only takes effect when Show receives an owner, because only then is the hook installed.
        /// </summary>
        public static Point? DisplayPosition { get; set; }

        /// <summary>
        /// Handle of the box as captured by HookProc. It is reset to zero only inside ReleaseHook.
        /// </summary>
        static IntPtr _hwnd = IntPtr.Zero; 
        /// <summary>
        /// Owner window handle. It is used for the hook's hInstance, for centring and for choosing
        /// the screen to clamp to.
        /// </summary>
        static IntPtr _owner = IntPtr.Zero;
        static IntPtr _hook = IntPtr.Zero;
        /// <summary>
        /// Holds the delegate passed to native code, so the garbage collector cannot reclaim it
        /// while the hook is set.
        /// </summary>
        static Win32API.HOOKPROC _hookProc = null;

        /// <summary>
        /// Must be assigned before any Show call. Both the try and finally blocks call it
        /// unconditionally, so a null value throws.
        /// </summary>
        internal static MainWindow MainWindow { get; set; }
        #endregion

        #region Show
        /// <summary>
        /// Blocks until the user closes the box. The panels stay disabled for that whole time and
        /// are re-enabled even if showing throws.
        /// </summary>
        public static MessageBoxResult Show(Window owner, string text, string caption, MessageBoxButton button, MessageBoxImage icon)
        {
            try
            {
                //--- ã¡ãã¥ã¼ã¨ã­ã£ããã£ããæèªåãéè¡¨ç¤ºã«ãã
                MainWindow.EnableCapturePanel(false);
                MainWindow.EnableRecorderPanel(false);
                MainWindow.EnableEducationToolsPanel(false);

                // Destroys a box still recorded from an earlier call before a new one is created.
                Close();

                _owner = IntPtr.Zero;
                if (owner != null)
                {
                    WindowInteropHelper helper = new WindowInteropHelper(owner);
                    _owner = helper.Handle;

                    // A window that has no handle yet yields IntPtr.Zero, so the desktop window
                    // stands in as the owner for hook and screen lookups.
                    if (_owner == IntPtr.Zero)
                    {	// InternalHandleä½¿ç¨ããåå¦çã¯å±é ç¡é¤ã®ãããå¸¸ã«DesktopWinodwããªãã¬ãã£ã¬ã¯ãã«ãã
                        _owner = MessageBox.Win32API.GetDesktopWindow();
                    }

                    // The hook must be set before WPF creates the dialog, so that its WM_CREATE is
                    // seen and recorded.
                    SetHook();		//â»äºåã«NCCALCSIZEã­ã£ãããHOOKãã¦ã¦â«MessageBoxâªã®ä½ç½®æªæ­£
                }

                if (caption == null)
                {
                    caption = (DefaultCaption != null) ? DefaultCaption : string.Empty;
                }

                //--- Messageboxã®è¡¨ç¤ºä½ç½®ãæå®ãããå ´åã¯ã«ãã¹ã¿ã ç§»åå¦çãï¼
                if (owner != null)
                {
                    return System.Windows.MessageBox.Show(owner, text, caption, button, icon);
                }
                else
                {
                    return System.Windows.MessageBox.Show(text, caption, button, icon);
                }
            }
            finally
            {
                // Runs after the box closes or on an exception. It also clears _hwnd, so the next
                // WM_CREATE can be captured.
                ReleaseHook();
                //--- ãã¼ã«ãã¡ãã¥ã¼ã¨ã­ã£ããã£ããæèªåãè¡¨ç¤ºã«ãã
                MainWindow.EnableCapturePanel(true);
                MainWindow.EnableRecorderPanel(true);
                MainWindow.EnableEducationToolsPanel(true);
            }
        }

        /// <summary>
        /// Same flow as the overload above, with defaultResult forwarded to the WPF box to choose
        /// the focused button.
        /// </summary>
        public static MessageBoxResult Show(Window owner, string text, string caption, MessageBoxButton button, MessageBoxImage icon, MessageBoxResult defaultResult)
        {
            try
            {
                //--- ã¡ãã¥ã¼ã¨ã­ã£ããã£ããæèªåãéè¡¨ç¤ºã«ãã
                MainWindow.EnableCapturePanel(false);
                MainWindow.EnableRecorderPanel(false);
                MainWindow.EnableEducationToolsPanel(false);
                Close();

                _owner = IntPtr.Zero;
                if (owner != null)
                {
                    WindowInteropHelper helper = new WindowInteropHelper(owner);
                    _owner = helper.Handle;

                    if (_owner == IntPtr.Zero)
                    {	// InternalHandleä½¿ç¨ããåå¦çã¯å±é ç¡é¤ã®ãããå¸¸ã«DesktopWinodwããªãã¬ãã£ã¬ã¯ãã«ãã
                        _owner = MessageBox.Win32API.GetDesktopWindow();
                    }

                    SetHook();		//â»äºåã«NCCALCSIZEã­ã£ãããHOOKãã¦ã¦â«MessageBoxâªã®ä½ç½®æªæ­£
                }

                if (caption == null)
                {
                    caption = (DefaultCaption != null) ? DefaultCaption : string.Empty;
                }

                //--- Messageboxã®è¡¨ç¤ºä½ç½®ãæå®ãããå ´åã¯ã«ãã¹ã¿ã ç§»åå¦çãï¼
                if (owner != null)
                {
                    return System.Windows.MessageBox.Show(owner, text, caption, button, icon, defaultResult);
                }
                else
                {
                    return System.Windows.MessageBox.Show(text, caption, button, icon, defaultResult);
                }
            }
            finally
            {
                ReleaseHook();
                //--- ãã¼ã«ãã¡ãã¥ã¼ã¨ã­ã£ããã£ããæèªåãè¡¨ç¤ºã«ãã
                MainWindow.EnableCapturePanel(true);
                MainWindow.EnableRecorderPanel(true);
                MainWindow.EnableEducationToolsPanel(true);
            }
        }
        #endregion

        #region Close
        /// <summary>
        /// Destroys the recorded box window, if any. It leaves _hwnd unchanged; ReleaseHook clears
        /// it.
        /// </summary>
        public static void Close()
        {
            if (_hwnd != IntPtr.Zero)
            {
                MessageBox.Win32API.DestroyWindow(_hwnd);
            }
        }
        #endregion

        #region Release
        /// <summary>
        /// Safe to call repeatedly. It does nothing when no hook is set, so _hwnd is cleared only
        /// while a hook exists.
        /// </summary>
        public static void ReleaseHook()
        {
	        if (_hook != IntPtr.Zero)
	        {
		        _hwnd = IntPtr.Zero;

                MessageBox.Win32API.UnhookWindowsHookEx(_hook);
                _hook  = IntPtr.Zero;
                _hookProc = null;
	        }
        }
        #endregion

        #region SetHook
        /// <summary>
        /// Removes any previous hook first, so at most one is installed at a time. The hook is
        /// thread-scoped to the current thread, the same thread on which the WPF box is created.
        /// </summary>
        private static void SetHook()
        {
            ReleaseHook();
            IntPtr hInstance = MessageBox.Win32API.GetWindowLong(_owner, MessageBox.Win32API.GWL_HINSTANCE);
            IntPtr threadId = MessageBox.Win32API.GetCurrentThreadId();
            _hookProc = new MessageBox.Win32API.HOOKPROC(HookProc);
            _hook = MessageBox.Win32API.SetWindowsHookEx(
                MessageBox.Win32API.WH_CALLWNDPROCRET, _hookProc, hInstance, threadId);
        }
        #endregion

        #region HookProc
        /// <summary>
        /// Runs for every message a window on this thread has processed. It always passes the
        /// message on afterwards, because result is never assigned.
        /// </summary>
        private static IntPtr HookProc(int nCode, IntPtr wParam, IntPtr lParam)
        {
	        IntPtr? result = null;

            // A negative nCode means the hook must not process the message and only forwards it.
            if (nCode >= 0)
            {
                //--- ã¦ã£ã³ãã¦MessageBoxã«ãã¹ã¿ã ãã­ã·ã¸ã£ã¼
                MessageBox.Win32API.CWPRETSTRUCT msg = (MessageBox.Win32API.CWPRETSTRUCT)Marshal.PtrToStructure(lParam, typeof(MessageBox.Win32API.CWPRETSTRUCT));
                if (msg.message == MessageBox.Win32API.WM_CREATE)
                {
                    // Only the first window created after the hook is set is recorded as the box.
                    // Later creations, such as its buttons, are ignored.
                    if (_hwnd == IntPtr.Zero)
                    {
                        _hwnd = msg.hwnd;
                    }
                }
                else if (msg.message == MessageBox.Win32API.WM_SHOWWINDOW)
                {
                    // Fires for the box itself. Its size is already known, so the target position
                    // can be computed and then clamped.
                    if (_hwnd == msg.hwnd)
                    {
                        Point pos = GetDisplayPosition(msg.hwnd, DisplayPosition);

                        MessageBox.Win32API.RECT rc;
                        if (MessageBox.Win32API.GetWindowRect(_hwnd, out rc))
                        {
                            Rectangle win = new Rectangle((int)pos.X, (int)pos.Y, rc.Width, rc.Height);
                            Rectangle screen = Forms.Screen.FromHandle(_owner).Bounds;

                            // Shift left/up by any overflow past the owner's screen. For example,
                            // screen 0..1920 by 0..1080 and a 300x200 box at (1800,900) give x=180
                            // and y=20, moving it to (1620,880).
                            int x = Math.Max(win.Right - screen.Right, 0);
                            int y = Math.Max(win.Bottom - screen.Bottom, 0);
                            win.Offset(-x, -y);

                            // Then push right/down if it starts before the screen's left/top edge.
                            // For example, a box at (-50,-30) moves to (0,0). Applied last, so a
                            // box larger than the screen aligns to the left/top edge.
                            int clipL = Math.Max(screen.Left - win.Left, 0);
                            int clipT = Math.Max(screen.Top - win.Top, 0);
                            win.Offset(clipL, clipT);

                            pos.X = win.Left;
                            pos.Y = win.Top;
                        }

                        // Width and height of 0 are ignored because SWP_NOSIZE is set.
                        MessageBox.Win32API.SetWindowPos(msg.hwnd, 0,
                            (int)pos.X, (int)pos.Y, 0, 0,
                            MessageBox.Win32API.SWP_NOSIZE | MessageBox.Win32API.SWP_NOZORDER | MessageBox.Win32API.SWP_NOACTIVATE);
                    }
                }
                else if (msg.message == MessageBox.Win32API.WM_DISPLAYCHANGE)
                {
                    if (_hwnd == msg.hwnd)
                    {
                        // WM_DISPLAYCHANGE packs the new resolution in lParam. The low 16 bits
                        // hold the width and the next 16 bits the height, so 1280 and 720 there
                        // give 1280x720.
                        System.Drawing.Size displaySize = new System.Drawing.Size((int)(msg.lParam.ToInt64() & 0xffff), (int)((msg.lParam.ToInt64() >> 16) & 0xffff));

                        MessageBox.Win32API.RECT rect;
                        if (MessageBox.Win32API.GetWindowRect(_hwnd, out rect))
                        {
                            // Keeps the box within 0..display size on each axis, while keeping its
                            // size. Top and Left are moved, and Width and Height are not
                            // recomputed after the change, so they use the original edges.
                            if (rect.Top < 0)
                            {
                                rect.Top = 0;
                            }
                            else if (rect.Top + rect.Height > displaySize.Height)
                            {
                                rect.Top = displaySize.Height - rect.Height;
                            }

                            if (rect.Left < 0)
                            {
                                rect.Left = 0;
                            }
                            else if (rect.Left + rect.Width > displaySize.Width)
                            {
                                rect.Left = displaySize.Width - rect.Width;
                            }

                            MessageBox.Win32API.SetWindowPos(_hwnd, 0,
                                rect.Left, rect.Top, 0, 0,
                                MessageBox.Win32API.SWP_NOSIZE | MessageBox.Win32API.SWP_NOZORDER | MessageBox.Win32API.SWP_NOACTIVATE);
                        }
                    }
                }
            }

            // Forwarding through CallNextHookEx keeps other hooks in the chain working.
            return (result.HasValue) ? result.Value : MessageBox.Win32API.CallNextHookEx(_hook, nCode, wParam, lParam);
        }
        #endregion

        #region GetDisplayPosition
        /// <summary>
        /// Returns the box's top-left corner: either dispPos, or the box centred over the owner.
        /// For example, owner (100,100)-(900,700) and a 300x150 box give (350,325).
        /// </summary>
        private static Point GetDisplayPosition(IntPtr hwnd, Point? dispPos)
        {
            Point mbPos;

            MessageBox.Win32API.RECT mbRect;
            MessageBox.Win32API.GetWindowRect(hwnd, out mbRect);
            MessageBox.Win32API.RECT ownerRect;
            MessageBox.Win32API.GetWindowRect(_owner, out ownerRect);

            //--- for MultiDisplay
            int width = 0;
            int height = 0;
            Forms.Screen[] screens = System.Windows.Forms.Screen.AllScreens;
            width = 0;
            height = 0;
            // Width and height become the largest right and bottom edges of any screen's working
            // area, which bounds the combined multi-monitor desktop.
            foreach (Forms.Screen screen in screens)
            {
                width = Math.Max(width, screen.WorkingArea.Right);
                height = Math.Max(height, screen.WorkingArea.Bottom);
            }

            if (!dispPos.HasValue)
            {
                mbPos = new Point(ownerRect.Left + (ownerRect.Width - mbRect.Width) / 2, ownerRect.Top + (ownerRect.Height - mbRect.Height) / 2);
            }
            else
            {
                mbPos = dispPos.Value;
            }

            // Only the right and bottom overflow are corrected here. A box wider than that area
            // gets a negative X, which HookProc's clipping against the owner's screen then
            // adjusts.
            if ((mbPos.X + mbRect.Width) > width)
            {
                mbPos.X = width - mbRect.Width;
            }

            if ((mbPos.Y + mbRect.Height) > height)
            {
                mbPos.Y = height - mbRect.Height;
            }

            return mbPos;
        }
        #endregion

        #region ConvertMsgBoxButton
        /// <summary>
        /// Maps the four WPF button sets one-to-one to their Windows Forms counterparts. Any other
        /// value throws ArgumentException.
        /// </summary>
        private static Forms.MessageBoxButtons ToFormsMsgBoxButton(MessageBoxButton button)
        {
            switch (button)
            {
                case MessageBoxButton.OK:
                    return Forms.MessageBoxButtons.OK;
                case MessageBoxButton.OKCancel:
                    return Forms.MessageBoxButtons.OKCancel;
                case MessageBoxButton.YesNoCancel:
                    return Forms.MessageBoxButtons.YesNoCancel;
                case MessageBoxButton.YesNo:
                    return Forms.MessageBoxButtons.YesNo;
                default:
                    throw new ArgumentException("Invalid MessageBoxButton.");
            }
        }
        #endregion

        #region ConvertMsgBoxImage
        /// <summary>
        /// Error, Stop, Warning and Information share values with Hand, Exclamation and Asterisk in
        /// the WPF enum, so they map through these cases too.
        /// </summary>
        private static Forms.MessageBoxIcon ToFormsMsgBoxIcon(MessageBoxImage icon)
        {
            switch (icon)
            {
                case MessageBoxImage.None:
                    return Forms.MessageBoxIcon.None;
                case MessageBoxImage.Hand:
                    return Forms.MessageBoxIcon.Hand;
                case MessageBoxImage.Question:
                    return Forms.MessageBoxIcon.Question;
                case MessageBoxImage.Exclamation:
                    return Forms.MessageBoxIcon.Exclamation;
                case MessageBoxImage.Asterisk:
                    return Forms.MessageBoxIcon.Asterisk;
                default:
                    throw new ArgumentException("Invalid MessageBoxImage.");
            }
        }
        #endregion

        #region ConvertMsgBoxDefaultButton
        /// <summary>
        /// Converts a WPF default result to a Forms button index. For OKCancel and YesNo, any value
        /// other than OK or Yes, including None, selects Button2. For YesNoCancel, values other
        /// than Yes, No or Cancel throw.
        /// </summary>
        private static Forms.MessageBoxDefaultButton ToFormsMsgBoxDefaultButton(MessageBoxButton button, MessageBoxResult defaultBtn)
        {
            switch (button)
            {
                case MessageBoxButton.OK:
                    return Forms.MessageBoxDefaultButton.Button1;

                case MessageBoxButton.OKCancel:
                case MessageBoxButton.YesNo:
                    if (defaultBtn == MessageBoxResult.OK || defaultBtn == MessageBoxResult.Yes)
                    {
                        return Forms.MessageBoxDefaultButton.Button1;
                    }
                    else
                    {
                        return Forms.MessageBoxDefaultButton.Button2;
                    }
                case MessageBoxButton.YesNoCancel:
                    switch (defaultBtn)
                    {
                        case MessageBoxResult.Yes:
                            return Forms.MessageBoxDefaultButton.Button1;
                        case MessageBoxResult.No:
                            return Forms.MessageBoxDefaultButton.Button2;
                        case MessageBoxResult.Cancel:
                            return Forms.MessageBoxDefaultButton.Button3;
                        default:
                            throw new ArgumentException("Invalid MessageBoxResult.");
                    }
                default:
                    throw new ArgumentException("Invalid MessageBoxButton.");
            }
        }
        #endregion

        #region ConvertMsgBoxResult
        /// <summary>
        /// Maps the five DialogResult values a message box with these button sets can return.
        /// Abort, Retry and Ignore throw ArgumentException.
        /// </summary>
        private static MessageBoxResult ToFormsMsgBoxResult(Forms.DialogResult result)
        {
            switch (result)
            {
                case Forms.DialogResult.None:
                    return MessageBoxResult.None;
                case Forms.DialogResult.OK:
                    return MessageBoxResult.OK;
                case Forms.DialogResult.Cancel:
                    return MessageBoxResult.Cancel;
                case Forms.DialogResult.Yes:
                    return MessageBoxResult.Yes;
                case Forms.DialogResult.No:
                    return MessageBoxResult.No;
                default:
                    throw new ArgumentException("Invalid DialogResult");
            }
        }
        #endregion
    }
}
