/*
 * Base for dialog actions that can open a common dialog at DisplayPosition. SetHook installs a
 * WH_CALLWNDPROCRET hook on the calling thread, and HookProc takes the first window created
 * afterwards as the dialog. When that window receives WM_SHOWWINDOW, HookProc moves it to
 * DisplayPosition, clamped to the primary screen. All hook state is static and shared by every
 * instance, so there is one hook at a time; SetHook releases any earlier one first. A derived
 * action calls SetHook before showing its dialog and ReleaseHook after it closes.
 */
namespace WpfApplicationFramework.Messaging.Actions.IO
{
    using System;
    using System.Linq;
    using System.Windows;
    using System.Windows.Interop;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Represents the SelectionDialog action.
    /// </summary>
    /// <CreateDate>2009/08/03</CreateDate>
    public abstract class SelectionDialogAction : InteractionMessageAction<FrameworkElement>
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="SelectionDialogAction"/> class.
        /// </summary>
        /// <CreateDate>2009/08/02</CreateDate>
        public SelectionDialogAction()
        {
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Shared by all dialog actions; null leaves dialogs where the system places them. X and Y
        /// are truncated to int and used as screen coordinates.
        /// </summary>
        public static Point? DisplayPosition
        {
            get;
            set;
        }

        #endregion

        #region Protect Static Method

        /// <summary>
        /// _hwnd is the captured dialog window, and _hook is the handle used for CallNextHookEx and
        /// UnhookWindowsHookEx. _hookProc keeps the delegate reachable so the garbage collector
        /// does not free it while native code still holds the function pointer.
        /// </summary>
        static IntPtr _hwnd = IntPtr.Zero;
        static IntPtr _hook = IntPtr.Zero;
        static Win32API.HOOKPROC _hookProc = null;

        protected static void SetHook(IntPtr hwnd)
        {
            ReleaseHook();

            // The module handle comes from the owner window. Because the hook is scoped to the
            // current thread id, only windows created on this thread are seen.
            var hInst = Win32API.GetWindowLong(hwnd, Win32API.GWL_HINSTANCE);
            var threadId = Win32API.GetCurrentThreadId();

            _hookProc = new Win32API.HOOKPROC(HookProc);
            _hook = Win32API.SetWindowsHookEx(Win32API.WH_CALLWNDPROCRET, _hookProc, hInst, threadId);
        }

        /// <summary>
        /// Called at the start of SetHook, and by derived actions once their dialog has closed.
        /// </summary>
        protected static void ReleaseHook()
        {
            if (_hook != IntPtr.Zero)
            {
                _hwnd = IntPtr.Zero;
                Win32API.UnhookWindowsHookEx(_hook);
                _hook = IntPtr.Zero;
                _hookProc = null;
            }
        }

        private static IntPtr HookProc(int nCode, IntPtr wParam, IntPtr lParam)
        {
            // A negative nCode must be passed straight on without inspecting lParam.
            if (nCode >= 0)
            {
                // For WH_CALLWNDPROCRET, lParam points to a CWPRETSTRUCT describing the message
                // the window procedure has just handled.
                var mp = (Win32API.CWPRETSTRUCT)Marshal.PtrToStructure(lParam, typeof(Win32API.CWPRETSTRUCT));
                if (mp.message == Win32API.WM_CREATE)
                {
                    // Only the first window created on this thread after SetHook is captured;
                    // windows created later are ignored while _hwnd is set.
                    if (_hwnd == IntPtr.Zero)
                        _hwnd = mp.hwnd;
                }
                else if (mp.message == Win32API.WM_SHOWWINDOW)
                {
                    if (_hwnd == mp.hwnd)
                    {
                        if (DisplayPosition != null)
                        {
                            Win32API.RECT rect;

                            Win32API.GetWindowRect(mp.hwnd, out rect);
                            var bounds = System.Windows.Forms.Screen.PrimaryScreen.Bounds;

                            var point = DisplayPosition.Value;
                            // Clamps the position to between 0 and the screen edge minus the
                            // window size minus a 10-pixel margin. With a screen right edge of
                            // 1920, a width of 600 and a requested X of 1500, X becomes min(1500,
                            // 1310) = 1310; a requested X of -50 becomes 0. Max is applied before
                            // Min, so a window wider than the screen ends up at a negative X.
                            point.X = Math.Min(Math.Max(point.X, 0), bounds.Right - 10 - rect.Width);
                            point.Y = Math.Min(Math.Max(point.Y, 0), bounds.Bottom - 10 - rect.Height);
                            // The flags make this a move only: the size arguments of 0 are
                            // ignored, and neither the Z order nor activation changes.
                            Win32API.SetWindowPos(mp.hwnd, 0, (int)point.X, (int)point.Y, 0, 0, (Win32API.SWP_NOACTIVATE | Win32API.SWP_NOSIZE | Win32API.SWP_NOZORDER));
                        }
                    }
                }
            }
            // Every message is passed to the next hook, whether or not it was handled here.
            return Win32API.CallNextHookEx(_hook, nCode, wParam, lParam);
        }

        static class Win32API
        {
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

                public int Width
                {
                    get { return (Right - Left); }
                }
                public int Height
                {
                    get { return (Bottom - Top); }
                }
            }

            /// <summary>
            /// The field order must match the native CWPRETSTRUCT (lResult, lParam, wParam,
            /// message, hwnd) for Marshal.PtrToStructure to read it correctly.
            /// </summary>
            [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
            public struct CWPRETSTRUCT
            {
                public IntPtr lResult;
                public IntPtr lParam;
                public IntPtr wParam;
                public uint message;
                public IntPtr hwnd;
            };

            public delegate IntPtr HOOKPROC(int nCode, IntPtr wParam, IntPtr lParam);

            public const uint WM_CREATE = 0x0001;
            public const uint WM_DESTROY = 0x0002;
            public const uint WM_MOVE = 0x0003;
            public const uint WM_SIZE = 0x0005;
            public const uint WM_ACTIVATE = 0x0006;
            public const uint WM_CLOSE = 0x0010;
            public const uint WM_NOTIFY = 0x004E;
            public const uint WM_SHOWWINDOW = 0x0018;

            public const int GWL_HINSTANCE = (-6);

            public const int WH_CBT = 5;
            public const int WH_CALLWNDPROCRET = 12;

            public const int HCBT_ACTIVATE = 5;

            public const int HC_ACTION = 0;

            public const int SWP_NOSIZE = 0x0001;
            public const int SWP_NOZORDER = 0x0004;
            public const int SWP_NOACTIVATE = 0x0010;

            public const int CDN_FIRST = -601;
            public const int CDN_LAST = -699;

            /// <summary>
            /// Common-dialog notification codes count downwards from CDN_FIRST; for example,
            /// CDN_FILEOK is -601 - 5 = -606.
            /// </summary>
            public const int CDN_INITDONE = (CDN_FIRST - 0x0000);
            public const int CDN_SELCHANGE = (CDN_FIRST - 0x0001);
            public const int CDN_FOLDERCHANGE = (CDN_FIRST - 0x0002);
            public const int CDN_SHAREVIOLATION = (CDN_FIRST - 0x0003);
            public const int CDN_HELP = (CDN_FIRST - 0x0004);
            public const int CDN_FILEOK = (CDN_FIRST - 0x0005);
            public const int CDN_TYPECHANGE = (CDN_FIRST - 0x0006);
            public const int CDN_INCLUDEITEM = (CDN_FIRST - 0x0007);

            [StructLayout(LayoutKind.Sequential)]
            public struct NMHDR
            {
                public IntPtr hwndFrom;
                public IntPtr idFrom;
                public int code;
            }
            [DllImport("user32.dll", EntryPoint = "GetWindowLong")]
            public static extern IntPtr GetWindowLong(IntPtr hWnd, int nIndex);

            [DllImport("kernel32.dll", EntryPoint = "GetCurrentThreadId")]
            public static extern IntPtr GetCurrentThreadId();

            [DllImport("user32.dll")]
            public static extern IntPtr SetWindowsHookEx(int idHook, HOOKPROC lpfn, IntPtr hInstance, IntPtr threadId);
            [DllImport("user32.dll")]
            public static extern bool UnhookWindowsHookEx(IntPtr hHook);
            [DllImport("user32.dll")]
            public static extern IntPtr CallNextHookEx(IntPtr hHook, int nCode, IntPtr wParam, IntPtr lParam);

            [DllImport("user32.dll")]
            public static extern bool SetWindowPos(IntPtr hWnd, int hWndInsertAfter, int X, int Y, int cx, int cy, uint uFlags);
            [DllImport("user32.dll")]
            public static extern int MoveWindow(IntPtr hWnd, int X, int Y, int nWidth, int nHeight, bool bRepaint);
            [DllImport("user32.dll")]
            public static extern bool GetWindowRect(IntPtr hWnd, out RECT lpRect);
            [DllImport("user32.dll")]
            public static extern IntPtr GetDesktopWindow();

            [DllImport("user32.dll", CharSet = CharSet.Auto)]
            public static extern IntPtr SendMessage(IntPtr hWnd, uint uMsg, IntPtr wParam, IntPtr lParam);
        }
        #endregion
    }
}
