/*
 * Wraps a native window handle so that one object can be passed wherever either the WPF interop
 * IWin32Window or the Windows Forms IWin32Window is expected, for example as the owner of a
 * Windows Forms dialog shown over a WPF window. The handle is fixed at construction, either given
 * directly or looked up from a WPF visual, and both interface properties return it.
 */
namespace WpfApplicationFramework.View.Helper  
{  
    using System;  
    using System.Windows;  
    using System.Windows.Interop;  
    using System.Windows.Media;  
  
    /// <summary>  
    /// Provides a Win32 handle.  
    /// </summary>  
    public class Win32Window : IWin32Window, System.Windows.Forms.IWin32Window  
    {  
        #region Constructors  
  
        #region Constructor(s)  
  
        /// <summary>  
        /// Initializes a new instance of the Win32Window class with the  
        /// specified handle.  
        /// </summary>  
        /// <param name="handle">A handle to a window.</param>  
        public Win32Window(IntPtr handle)  
        {  
            this.Handle = handle;  
        }  
  
        /// <summary>  
        /// Initializes a new instance of the Win32Window class with the  
        /// specified system visual.  
        /// </summary>  
        /// <param name="visual">A System.Windows.Media.Visual object.</param>  
        public Win32Window(Visual visual)  
        {  
            // The lookup happens only once, here; if the visual is not yet shown, the stored
            // handle stays IntPtr.Zero even after the window later gets one.
            this.Handle = Win32Window.GetWindowHandle(visual);  
        }  
        #endregion Constructor(s)  
  
        #endregion Constructors  
  
        #region Methods  
  
        #region Public Static Methods  
  
        /// <summary>  
        /// Gets the handle of the window.  
        /// </summary>  
        /// <param name="visual">A System.Windows.Media.Visual object.</param>  
        /// <returns>  
        /// The HWND of the window.  
        /// </returns>  
        public static IntPtr GetWindowHandle(Visual visual)  
        {  
            IntPtr handle = IntPtr.Zero;  
  
            if (visual != null)  
            {  
                // FromVisual finds the presentation source hosting the visual. The as-cast yields
                // null when there is no such source or when the source is not an HwndSource, and
                // the method then returns IntPtr.Zero.
                HwndSource hwndSource = PresentationSource.FromVisual(visual)  
                    as HwndSource;  
                if (hwndSource != null)  
                {  
                    handle = hwndSource.Handle;  
                }  
            }  
  
            return handle;  
        }  
        #endregion Public Static Methods  
  
        #endregion Methods  
  
        #region Properties  
  
        #region Public Properties  
        /// <summary>  
        /// Gets a value that indicates the handle of the window.  
        /// </summary>  
        public IntPtr Handle  
        {  
            get;  
            private set;  
        }  
  
        /// <summary>
        /// Explicit implementations make both interfaces report the same value as the public Handle
        /// property.
        /// </summary>
        IntPtr IWin32Window.Handle  
        {  
            get  
            {  
                return this.Handle;  
            }  
        }  
  
        IntPtr System.Windows.Forms.IWin32Window.Handle  
        {  
            get  
            {  
                return this.Handle;  
            }  
        }  
        #endregion Public Properties  
  
        #endregion Properties  
    }  
}
