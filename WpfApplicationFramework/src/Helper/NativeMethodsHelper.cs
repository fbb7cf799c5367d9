/*
 * Drains the calling thread's message queue, dispatching each message at once.
 */
using System;

namespace WpfApplicationFramework.Helper
{
    public static class NativeMethodsHelper
    {
        #region ApplicationHelper

        public static void DoEvents()
        {
            DoEvents( IntPtr.Zero, 0, 0 );
        }

        /// <summary>
        /// Loops until PeekMessage finds nothing; the last argument of 1 removes each message it
        /// returns. A zero hwnd and a zero filter range take every message for the thread.
        /// </summary>
        public static void DoEvents( IntPtr hwnd, uint msgFilterMin, uint msgFilterMax )
        {
            NativeMethods.MSG msg;
            while ( NativeMethods.User32.PeekMessage( out msg, hwnd,
                msgFilterMin, msgFilterMax, 1u ) )
            {
                NativeMethods.User32.TranslateMessage( ref msg );
                NativeMethods.User32.DispatchMessage( ref msg );
            }
        }

        #endregion
    }
}
