/*
 * Global low-level mouse and keyboard hooks (WH_MOUSE_LL, WH_KEYBOARD_LL). Each hooked event goes
 * to the handler given at construction; a handler that sets Cancel swallows the event, so no other
 * hook or window receives it. The hook is removed on Dispose. The hook delegate is kept in a field
 * for the hook's lifetime, so the collector cannot take it while native code still calls it.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace WpfApplicationFramework.Helper
{
    public delegate void MouseHookedEventHandler(object sender, MouseHookedEventArgs e);

    public delegate void KeyboardHookedEventHandler(object sender, KeyboardHookedEventArgs e);

    /// <summary>
    /// A mouse event seen by MouseHook.
    /// </summary>
    public class MouseHookedEventArgs : EventArgs
    {
        public MouseHookedEventArgs(WindowMessage message, System.Drawing.Point point)
        {
            Message = message;
            Point = point;
        }

        public WindowMessage Message { get; private set; }

        /// <summary>The cursor position in screen coordinates.</summary>
        public System.Drawing.Point Point { get; private set; }

        public bool Cancel { get; set; }
    }

    /// <summary>
    /// A keyboard event seen by KeyboardHook.
    /// </summary>
    public class KeyboardHookedEventArgs : EventArgs
    {
        public KeyboardHookedEventArgs(WindowMessage message, Keys keyCode)
        {
            Message = message;
            KeyCode = keyCode;
        }

        public WindowMessage Message { get; private set; }

        public Keys KeyCode { get; private set; }

        public bool Cancel { get; set; }
    }

    /// <summary>
    /// Global low-level mouse hook.
    /// </summary>
    public sealed class MouseHook : IDisposable
    {
        readonly LowLevelHook _hook;

        public MouseHook(MouseHookedEventHandler handler)
        {
            if (handler == null)
            {
                throw new ArgumentNullException("handler");
            }
            _hook = new LowLevelHook(LowLevelHook.WH_MOUSE_LL, (wParam, lParam) =>
            {
                var info = (LowLevelHook.MSLLHOOKSTRUCT)Marshal.PtrToStructure(lParam, typeof(LowLevelHook.MSLLHOOKSTRUCT));
                var e = new MouseHookedEventArgs((WindowMessage)wParam.ToInt32(), new System.Drawing.Point(info.x, info.y));
                handler(this, e);
                return e.Cancel;
            });
        }

        public void Dispose()
        {
            _hook.Dispose();
        }
    }

    /// <summary>
    /// Global low-level keyboard hook.
    /// </summary>
    public sealed class KeyboardHook : IDisposable
    {
        readonly LowLevelHook _hook;

        public KeyboardHook(KeyboardHookedEventHandler handler)
        {
            if (handler == null)
            {
                throw new ArgumentNullException("handler");
            }
            _hook = new LowLevelHook(LowLevelHook.WH_KEYBOARD_LL, (wParam, lParam) =>
            {
                var info = (LowLevelHook.KBDLLHOOKSTRUCT)Marshal.PtrToStructure(lParam, typeof(LowLevelHook.KBDLLHOOKSTRUCT));
                var e = new KeyboardHookedEventArgs((WindowMessage)wParam.ToInt32(), (Keys)info.vkCode);
                handler(this, e);
                return e.Cancel;
            });
        }

        public void Dispose()
        {
            _hook.Dispose();
        }
    }

    /// <summary>
    /// Installs one low-level hook; the callback returns true to swallow the event.
    /// </summary>
    sealed class LowLevelHook : IDisposable
    {
        internal const int WH_KEYBOARD_LL = 13;
        internal const int WH_MOUSE_LL = 14;
        const int HC_ACTION = 0;

        [StructLayout(LayoutKind.Sequential)]
        internal struct MSLLHOOKSTRUCT
        {
            public int x;
            public int y;
            public int mouseData;
            public int flags;
            public int time;
            public IntPtr dwExtraInfo;
        }

        [StructLayout(LayoutKind.Sequential)]
        internal struct KBDLLHOOKSTRUCT
        {
            public int vkCode;
            public int scanCode;
            public int flags;
            public int time;
            public IntPtr dwExtraInfo;
        }

        delegate IntPtr HookProc(int nCode, IntPtr wParam, IntPtr lParam);

        readonly Func<IntPtr, IntPtr, bool> _callback;
        readonly HookProc _proc;
        IntPtr _hook;

        internal LowLevelHook(int hookType, Func<IntPtr, IntPtr, bool> callback)
        {
            _callback = callback;
            _proc = this.Proc;
            _hook = SetWindowsHookEx(hookType, _proc, GetModuleHandle(null), 0);
            if (_hook == IntPtr.Zero)
            {
                throw new System.ComponentModel.Win32Exception(Marshal.GetLastWin32Error());
            }
        }

        ~LowLevelHook()
        {
            Unhook();
        }

        public void Dispose()
        {
            Unhook();
            GC.SuppressFinalize(this);
        }

        void Unhook()
        {
            if (_hook != IntPtr.Zero)
            {
                UnhookWindowsHookEx(_hook);
                _hook = IntPtr.Zero;
            }
        }

        IntPtr Proc(int nCode, IntPtr wParam, IntPtr lParam)
        {
            if (nCode == HC_ACTION && _callback(wParam, lParam))
            {
                return new IntPtr(1);
            }
            return CallNextHookEx(_hook, nCode, wParam, lParam);
        }

        [DllImport("user32.dll", SetLastError = true)]
        static extern IntPtr SetWindowsHookEx(int idHook, HookProc lpfn, IntPtr hMod, uint dwThreadId);

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        static extern bool UnhookWindowsHookEx(IntPtr hhk);

        [DllImport("user32.dll")]
        static extern IntPtr CallNextHookEx(IntPtr hhk, int nCode, IntPtr wParam, IntPtr lParam);

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
        static extern IntPtr GetModuleHandle(string lpModuleName);
    }
}
