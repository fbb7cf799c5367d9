/*
 * Wraps a native window handle so it can be passed both to WPF interop APIs and to Windows Forms
 * APIs that take an IWin32Window. The handle is either given directly or taken from the HwndSource
 * that hosts a WPF Visual.
 */
using System;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;

namespace WpfApplicationFramework.View.Helper
{
    public class Win32Window
        : IWin32Window, System.Windows.Forms.IWin32Window
    {
        #region Constructors

        public Win32Window(IntPtr handle)
        {
            Handle = handle;
        }

        public Win32Window(Visual visual)
        {
            Handle = GetWindowHandle(visual);
        }

        #endregion

        #region Properties

        public IntPtr Handle
        {
            get;
            private set;
        }

        IntPtr IWin32Window.Handle
        {
            get
            {
                return Handle;
            }
        }

        IntPtr System.Windows.Forms.IWin32Window.Handle
        {
            get
            {
                return Handle;
            }
        }

        #endregion

        #region Methods

        #region Public Methods

        /// <summary>
        /// Yields IntPtr.Zero when visual is null or is not currently presented through an
        /// HwndSource, such as when it is not yet connected to a presentation source.
        /// </summary>
        public static IntPtr GetWindowHandle(Visual visual)
        {
            var handle = IntPtr.Zero;

            if (visual != null)
            {
                var source = PresentationSource.FromVisual(visual) as HwndSource;
                if (source != null)
                {
                    handle = source.Handle;
                }
            }

            return handle;
        }

        #endregion

        #endregion
    }
}
