/*
 * Installs a Win32 hook procedure for the calling thread and removes it on Dispose. The procedure
 * hands each call on down the chain with CallNextHook. The delegate is kept in a field for the
 * hook's lifetime, so the collector cannot take it while native code still calls it.
 */
using System;
using System.Runtime.InteropServices;

namespace WpfApplicationFramework.Helper
{
    public sealed class Win32HookHelper : IDisposable
    {
        public enum HookType
        {
            WH_CALLWNDPROC = 4,
        }

        public delegate int HookProc(int code, IntPtr wParam, IntPtr lParam);

        readonly HookProc _proc;
        IntPtr _hook;

        public Win32HookHelper(HookType hookType, HookProc proc)
        {
            if (proc == null)
            {
                throw new ArgumentNullException("proc");
            }
            _proc = proc;
            _hook = SetWindowsHookEx((int)hookType, _proc, IntPtr.Zero, GetCurrentThreadId());
            if (_hook == IntPtr.Zero)
            {
                throw new System.ComponentModel.Win32Exception(Marshal.GetLastWin32Error());
            }
        }

        ~Win32HookHelper()
        {
            Dispose(false);
        }

        /// <summary>
        /// Hands a hook call on to the next hook in the chain.
        /// </summary>
        public int CallNextHook(int code, IntPtr wParam, IntPtr lParam)
        {
            return CallNextHookEx(_hook, code, wParam, lParam).ToInt32();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        void Dispose(bool disposing)
        {
            if (_hook != IntPtr.Zero)
            {
                UnhookWindowsHookEx(_hook);
                _hook = IntPtr.Zero;
            }
        }

        [DllImport("user32.dll", SetLastError = true)]
        static extern IntPtr SetWindowsHookEx(int idHook, HookProc lpfn, IntPtr hMod, uint dwThreadId);

        [DllImport("user32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        static extern bool UnhookWindowsHookEx(IntPtr hhk);

        [DllImport("user32.dll")]
        static extern IntPtr CallNextHookEx(IntPtr hhk, int nCode, IntPtr wParam, IntPtr lParam);

        [DllImport("kernel32.dll")]
        static extern uint GetCurrentThreadId();
    }
}
