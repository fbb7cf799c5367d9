using System;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;

namespace WhiteBoard.Model.Utility
{
    /// <summary>
    /// GDIビットマップ(HBITMAP)のハンドル。解放時に DeleteObject する
    /// </summary>
    public class SafeBitmapHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        public SafeBitmapHandle(IntPtr hbitmap)
            : base(true)
        {
            SetHandle(hbitmap);
        }

        /// <summary>
        /// GDIに渡すビットマップハンドル
        /// </summary>
        public IntPtr Handle
        {
            get { return handle; }
        }

        protected override bool ReleaseHandle()
        {
            return DeleteObject(handle);
        }

        [DllImport("gdi32.dll")]
        private static extern bool DeleteObject(IntPtr hObject);
    }
}
