/*
 * Owns an off-screen 32-bit GDI bitmap selected into a memory device context, giving drawing code
 * a DC to render into. The constructor and Create both run Destroy before CreateCore, so an
 * earlier bitmap and DC are released before new ones are made. Disposing unmanaged resources also
 * runs Destroy. After a failed creation every handle is zero, while Size keeps the last size that
 * succeeded. Each Destroy clears IsDrawed, so a flag set after drawing reads false once the buffer
 * is rebuilt.
 */
using System;
using WpfApplicationFramework;
using Drawing = System.Drawing;
using Windows = System.Windows;
using WhiteBoard.Model.Utility;

namespace WhiteBoard.View
{
    internal class BackBuffer : DisposableObject
    {
        private Drawing.Size _size;
        private IntPtr _hBmpDC;
        private IntPtr _hBmp;
        /// <summary>
        /// Address of the DIB's pixel memory filled in by CreateDIBSection; it is cleared together
        /// with the bitmap handle.
        /// </summary>
        private IntPtr _bmpPtr;
        /// <summary>
        /// Bitmap that was in the memory DC before ours; Destroy selects it back so the DIB is no
        /// longer selected when the DC and bitmap are deleted.
        /// </summary>
        private IntPtr _hOldBmp;

        public BackBuffer(Drawing.Size size)
        {
            this.Create(size);
        }

        protected override void OnDisposeUnmanagedResource()
        {
            this.Destroy();
            base.OnDisposeUnmanagedResource();
        }

        public Drawing.Size Size
        {
            get
            {
                return _size;
            }
        }

        public IntPtr DeviceContext
        {
            get
            {
                return _hBmpDC;
            }
        }

        public bool IsDrawed { get; set; }

        /// <summary>
        /// Returns false when creation fails, leaving Size unchanged and all handles zero, because
        /// CreateCore destroys whatever it had created.
        /// </summary>
        public bool Create(Drawing.Size size)
        {
            Destroy();
            if (!this.CreateCore(size))
            {
                return false;
            }

            _size = size;
            return true;
        }

        private bool CreateCore(Drawing.Size size)
        {
            PInvokeUtil.BITMAPINFO info = new PInvokeUtil.BITMAPINFO();
            info.bmiHeader = new PInvokeUtil.BITMAPINFOHEADER();
            info.bmiHeader.biWidth = size.Width;
            // A negative height makes the DIB top-down, so row 0 is the top of the image, as in
            // screen coordinates.
            info.bmiHeader.biHeight = -size.Height;
            info.bmiHeader.biPlanes = 1;
            info.bmiHeader.biBitCount = 32;
            info.Init();

            // success becomes true only after the last step, so the finally block cleans up on
            // every early return and on exceptions.
            bool success = false;
            try
            {
                _hBmp = PInvokeUtil.CreateDIBSection(IntPtr.Zero, ref info, 0U, out _bmpPtr, IntPtr.Zero, 0U);
                if (_hBmp == IntPtr.Zero)
                {
                    return false;
                }

                var desktop = PInvokeUtil.GetDesktopWindow();
                if (desktop == IntPtr.Zero)
                {
                    return false;
                }

                var dc = PInvokeUtil.GetDC(desktop);
                if (dc == IntPtr.Zero)
                {
                    return false;
                }

                _hBmpDC = PInvokeUtil.CreateCompatibleDC(dc);
                // The desktop DC is only a template for CreateCompatibleDC, so it is released at
                // once, before the new DC is checked.
                PInvokeUtil.ReleaseDC(desktop, dc);
                if (_hBmpDC == IntPtr.Zero)
                {
                    return false;
                }

                _hOldBmp = PInvokeUtil.SelectObject(_hBmpDC, _hBmp);
                success = true;
            }
            finally
            {
                if (!success)
                {
                    Destroy();
                }
            }

            return success;
        }

        private bool CreateCore2(Drawing.Size size)
        {
            var desktop = PInvokeUtil.GetDesktopWindow();
            var dc = PInvokeUtil.GetDC(desktop);
            _hBmpDC = PInvokeUtil.CreateCompatibleDC(dc);
            _hBmp = PInvokeUtil.CreateCompatibleBitmap(dc, size.Width, size.Height);
            _hOldBmp = PInvokeUtil.SelectObject(_hBmpDC, _hBmp);
            return true;
        }

        private bool CreateCore3(Drawing.Size size)
        {
            using (var bmp = new Drawing.Bitmap(size.Width, size.Height, Drawing.Imaging.PixelFormat.Format32bppArgb))
            using (var g = Drawing.Graphics.FromImage(bmp))
            {
                var hDc = g.GetHdc();
                _hBmpDC = PInvokeUtil.CreateCompatibleDC(hDc);
                _hBmp = PInvokeUtil.CreateCompatibleBitmap(hDc, size.Width, size.Height);
                _hOldBmp = PInvokeUtil.SelectObject(_hBmpDC, _hBmp);

                g.ReleaseHdc(hDc);
            }

            return true;
        }

        private void Destroy()
        {
            if (_hBmpDC != IntPtr.Zero)
            {
                if (_hOldBmp != IntPtr.Zero)
                {
                    PInvokeUtil.SelectObject(_hBmpDC, _hOldBmp);
                    _hOldBmp = IntPtr.Zero;
                }

                PInvokeUtil.DeleteDC(_hBmpDC);
                _hBmpDC = IntPtr.Zero;
            }

            if (_hBmp != IntPtr.Zero)
            {
                PInvokeUtil.DeleteObject(_hBmp);
                _hBmp = IntPtr.Zero;
                _bmpPtr = IntPtr.Zero;
            }

            IsDrawed = false;
        }

        /// <summary>
        /// Fills the whole buffer with one color: the background color is set first, then
        /// ExtTextOut draws an empty string over a rectangle the size of the buffer using that
        /// background.
        /// </summary>
        public void Clear(Drawing.Color color)
        {
            var rect = new PInvokeUtil.RECT(_size);
            PInvokeUtil.SetBkColor(_hBmpDC, color.ToWin32Color());
            PInvokeUtil.ExtTextOut(_hBmpDC, 0, 0, 2, ref rect, null, 0, null);
        }
    }
}
