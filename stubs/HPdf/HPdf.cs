/*
 * Stand-in for the libharu C# binding (namespace HPdf), which no package registry serves: a thin
 * wrapper over the native libhpdf that really writes the PDF. Only the members the program calls
 * are here. DllImport "libhpdf" is libhpdf.dll on Windows; on Mono HPdf.dll.config maps it to
 * libhpdf.so. The document is created without an error handler, so no native callback throws;
 * each call checks its result and a failure becomes an HPdfException.
 * HPDF_STATUS is C "unsigned long": 64 bits on Linux x64, 32 bits on Windows. It is declared as
 * UIntPtr and only its low 32 bits are read (every status code fits in them).
 */
using System;
using System.Runtime.InteropServices;

namespace HPdf
{
    /// <summary>
    /// libhpdf reported an error: <see cref="ErrorNo"/> is the HPDF_STATUS code (hpdf_error.h).
    /// </summary>
    public class HPdfException : Exception
    {
        public HPdfException(uint errorNo, uint detailNo)
            : base(String.Format("libhpdf error 0x{0:X4} (detail {1}).", errorNo, detailNo))
        {
            ErrorNo = errorNo;
        }

        public uint ErrorNo { get; private set; }
    }

    /// <summary>
    /// A PDF document (HPDF_Doc).
    /// </summary>
    public class HPdfDoc : IDisposable
    {
        const string Library = "libhpdf";

        [DllImport(Library)]
        static extern IntPtr HPDF_New(IntPtr user_error_fn, IntPtr user_data);

        [DllImport(Library)]
        static extern void HPDF_Free(IntPtr pdf);

        [DllImport(Library)]
        static extern UIntPtr HPDF_GetError(IntPtr pdf);

        [DllImport(Library)]
        static extern UIntPtr HPDF_GetErrorDetail(IntPtr pdf);

        [DllImport(Library)]
        static extern UIntPtr HPDF_SetCompressionMode(IntPtr pdf, uint mode);

        [DllImport(Library)]
        static extern IntPtr HPDF_AddPage(IntPtr pdf);

        [DllImport(Library)]
        static extern IntPtr HPDF_LoadJpegImageFromFile(IntPtr pdf, string filename);

        [DllImport(Library)]
        static extern IntPtr HPDF_GetFont(IntPtr pdf, string font_name, string encoding_name);

        [DllImport(Library)]
        static extern UIntPtr HPDF_SaveToFile(IntPtr pdf, string file_name);

        IntPtr _doc;

        public HPdfDoc()
        {
            _doc = HPDF_New(IntPtr.Zero, IntPtr.Zero);
            if (_doc == IntPtr.Zero)
            {
                throw new OutOfMemoryException("HPDF_New failed.");
            }
        }

        ~HPdfDoc()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (_doc != IntPtr.Zero)
            {
                HPDF_Free(_doc);
                _doc = IntPtr.Zero;
            }
        }

        /// <summary>
        /// HPDF_COMP_* flags, e.g. 0x0F = HPDF_COMP_ALL.
        /// </summary>
        public void SetCompressionMode(uint mode)
        {
            Check(HPDF_SetCompressionMode(_doc, mode));
        }

        public HPdfPage AddPage()
        {
            return new HPdfPage(this, CheckHandle(HPDF_AddPage(_doc)));
        }

        public HPdfImage LoadJpegImageFromFile(string filename)
        {
            return new HPdfImage(CheckHandle(HPDF_LoadJpegImageFromFile(_doc, filename)));
        }

        /// <summary>
        /// A base-14 or loaded font; a null encoding selects the font's default.
        /// </summary>
        public HPdfFont GetFont(string fontName, string encodingName)
        {
            return new HPdfFont(CheckHandle(HPDF_GetFont(_doc, fontName, encodingName)));
        }

        public void SaveToFile(string fileName)
        {
            Check(HPDF_SaveToFile(_doc, fileName));
        }

        internal void Check(UIntPtr status)
        {
            if (Low32(status) != 0)
            {
                Throw();
            }
        }

        IntPtr CheckHandle(IntPtr handle)
        {
            if (handle == IntPtr.Zero)
            {
                Throw();
            }
            return handle;
        }

        void Throw()
        {
            throw new HPdfException(Low32(HPDF_GetError(_doc)), Low32(HPDF_GetErrorDetail(_doc)));
        }

        static uint Low32(UIntPtr status)
        {
            return unchecked((uint)status.ToUInt64());
        }
    }

    /// <summary>
    /// A page of an <see cref="HPdfDoc"/> (HPDF_Page). Coordinates are PDF points from the lower left.
    /// </summary>
    public class HPdfPage
    {
        const string Library = "libhpdf";

        [DllImport(Library)]
        static extern UIntPtr HPDF_Page_SetWidth(IntPtr page, float value);

        [DllImport(Library)]
        static extern UIntPtr HPDF_Page_SetHeight(IntPtr page, float value);

        [DllImport(Library)]
        static extern UIntPtr HPDF_Page_DrawImage(IntPtr page, IntPtr image, float x, float y, float width, float height);

        [DllImport(Library)]
        static extern UIntPtr HPDF_Page_BeginText(IntPtr page);

        [DllImport(Library)]
        static extern UIntPtr HPDF_Page_EndText(IntPtr page);

        [DllImport(Library)]
        static extern UIntPtr HPDF_Page_SetRGBFill(IntPtr page, float r, float g, float b);

        [DllImport(Library)]
        static extern UIntPtr HPDF_Page_SetFontAndSize(IntPtr page, IntPtr font, float size);

        [DllImport(Library)]
        static extern UIntPtr HPDF_Page_TextOut(IntPtr page, float xpos, float ypos, string text);

        readonly HPdfDoc _doc;
        readonly IntPtr _page;

        internal HPdfPage(HPdfDoc doc, IntPtr page)
        {
            _doc = doc;
            _page = page;
        }

        public void SetWidth(float value)
        {
            _doc.Check(HPDF_Page_SetWidth(_page, value));
        }

        public void SetHeight(float value)
        {
            _doc.Check(HPDF_Page_SetHeight(_page, value));
        }

        public void DrawImage(HPdfImage image, float x, float y, float width, float height)
        {
            _doc.Check(HPDF_Page_DrawImage(_page, image.Handle, x, y, width, height));
        }

        public void BeginText()
        {
            _doc.Check(HPDF_Page_BeginText(_page));
        }

        public void EndText()
        {
            _doc.Check(HPDF_Page_EndText(_page));
        }

        /// <summary>
        /// Fill colour, each component 0..1.
        /// </summary>
        public void SetRGBFill(float r, float g, float b)
        {
            _doc.Check(HPDF_Page_SetRGBFill(_page, r, g, b));
        }

        public void SetFontAndSize(HPdfFont font, float size)
        {
            _doc.Check(HPDF_Page_SetFontAndSize(_page, font.Handle, size));
        }

        public void TextOut(float xpos, float ypos, string text)
        {
            _doc.Check(HPDF_Page_TextOut(_page, xpos, ypos, text));
        }
    }

    /// <summary>
    /// An image loaded into an <see cref="HPdfDoc"/> (HPDF_Image).
    /// </summary>
    public class HPdfImage
    {
        internal HPdfImage(IntPtr handle)
        {
            Handle = handle;
        }

        internal IntPtr Handle { get; private set; }
    }

    /// <summary>
    /// A font of an <see cref="HPdfDoc"/> (HPDF_Font).
    /// </summary>
    public class HPdfFont
    {
        internal HPdfFont(IntPtr handle)
        {
            Handle = handle;
        }

        internal IntPtr Handle { get; private set; }
    }
}
