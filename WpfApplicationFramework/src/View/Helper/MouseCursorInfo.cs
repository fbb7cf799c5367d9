/*
 * Reads the mouse position through the native GetCursorPos call.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Media;

namespace WpfApplicationFramework.View.Helper
{
    public static class MouseCursorInfo
    {
        [StructLayout( LayoutKind.Sequential )]
        private struct POINT
        {
            public Int32 X;
            public Int32 Y;
        }

        [DllImport( "user32.dll", EntryPoint = "GetCursorPos" )]
        private static extern void GetCursorPos( out POINT pt );

        [DllImport( "user32.dll", EntryPoint = "ScreenToClient" )]
        private static extern int ScreenToClient( IntPtr hwnd, ref POINT pt );

        /// <summary>
        /// Returns screen coordinates in physical pixels, without conversion.
        /// </summary>
        public static Point GetCurrentPosition()
        {
            POINT mouse;
            GetCursorPos( out mouse );

            return new Point( mouse.X, mouse.Y );
        }

        public static Point GetCurrentPosition( Visual visual )
        {
            Point mouse = GetCurrentPosition();

            // PointFromScreen converts into the visual's own coordinates and throws
            // InvalidOperationException if the visual is not connected to a PresentationSource.
            return visual.PointFromScreen( mouse );
        }
    }
}
