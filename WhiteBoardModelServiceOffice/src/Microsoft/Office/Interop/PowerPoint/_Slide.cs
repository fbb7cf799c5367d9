using Microsoft.Office.Core;
using System;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.PowerPoint
{
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [Guid("9149346A-5A91-11CF-8700-00AA0060263B")]
    [TypeIdentifier]
    public interface _Slide
    {
        Shapes Shapes
        {
            [return: MarshalAs(UnmanagedType.Interface)]
            [DispId(2003)]
            get;
        }
        SlideShowTransition SlideShowTransition
        {
            [return: MarshalAs(UnmanagedType.Interface)]
            [DispId(2005)]
            get;
        }
        int SlideIndex { [DispId(2018)] get; }
        [DispId(2025)]
        void Export([In, MarshalAs(UnmanagedType.BStr)] string FileName, [In, MarshalAs(UnmanagedType.BStr)] string FilterName, [In, Optional, DefaultParameterValue(0)] int ScaleWidth, [In, Optional, DefaultParameterValue(0)] int ScaleHeight);
        TimeLine TimeLine
        {
            [return: MarshalAs(UnmanagedType.Interface)]
            [DispId(2031)]
            get;
        }
    }
}
