/*
 * Centres a native window on another (its owner): true when the window was moved, false when a
 * window rectangle could not be read or the move failed.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Interop;

namespace WpfApplicationFramework.View.Helper
{
    public static class Win32WindowExtensions
    {
        public static bool? CenterWindow(this IWin32Window window, IWin32Window owner)
        {
            RECT rc, ownerRc;
            if (!GetWindowRect(window.Handle, out rc) || !GetWindowRect(owner.Handle, out ownerRc))
            {
                return false;
            }
            int x = ownerRc.Left + ((ownerRc.Right - ownerRc.Left) - (rc.Right - rc.Left)) / 2;
            int y = ownerRc.Top + ((ownerRc.Bottom - ownerRc.Top) - (rc.Bottom - rc.Top)) / 2;
            return SetWindowPos(window.Handle, IntPtr.Zero, x, y, 0, 0, SWP_NOSIZE | SWP_NOZORDER | SWP_NOACTIVATE);
        }

        const uint SWP_NOSIZE = 0x0001;
        const uint SWP_NOZORDER = 0x0004;
        const uint SWP_NOACTIVATE = 0x0010;

        [StructLayout(LayoutKind.Sequential)]
        struct RECT
        {
            public int Left;
            public int Top;
            public int Right;
            public int Bottom;
        }

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        static extern bool GetWindowRect(IntPtr hWnd, out RECT lpRect);

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int x, int y, int cx, int cy, uint uFlags);
    }
}
