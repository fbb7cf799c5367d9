using Microsoft.Office.Core;
using System;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.PowerPoint
{
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [Guid("91493453-5A91-11CF-8700-00AA0060263B")]
    [TypeIdentifier]
    public interface SlideShowWindow
    {
        SlideShowView View
        {
            [return: MarshalAs(UnmanagedType.Interface)]
            [DispId(2003)]
            get;
        }
        Presentation Presentation
        {
            [return: MarshalAs(UnmanagedType.Interface)]
            [DispId(2004)]
            get;
        }
        float Width
        {
            [DispId(2008)]
            get;
            [DispId(2008)]
            [param: In]
            set;
        }
        float Height
        {
            [DispId(2009)]
            get;
            [DispId(2009)]
            [param: In]
            set;
        }
        int HWND { [DispId(2010)] get; }
        MsoTriState Active { [DispId(2011)] get; }
        [DispId(2012)]
        void Activate();
    }
}
