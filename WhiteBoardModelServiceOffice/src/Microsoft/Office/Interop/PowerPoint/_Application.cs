using Microsoft.Office.Core;
using System;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.PowerPoint
{
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [Guid("91493442-5A91-11CF-8700-00AA0060263B")]
    [TypeIdentifier]
    public interface _Application
    {
        Presentations Presentations
        {
            [return: MarshalAs(UnmanagedType.Interface)]
            [DispId(2001)]
            get;
        }
        SlideShowWindows SlideShowWindows
        {
            [return: MarshalAs(UnmanagedType.Interface)]
            [DispId(2005)]
            get;
        }
        string Version
        {
            [return: MarshalAs(UnmanagedType.BStr)]
            [DispId(2014)]
            get;
        }
        [DispId(2021)]
        void Quit();
    }
}
