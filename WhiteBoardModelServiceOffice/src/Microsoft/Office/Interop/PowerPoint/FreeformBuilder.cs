using Microsoft.Office.Core;
using System;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.PowerPoint
{
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [Guid("91493478-5A91-11CF-8700-00AA0060263B")]
    [TypeIdentifier]
    public interface FreeformBuilder
    {
        [DispId(10)]
        void AddNodes([In] MsoSegmentType SegmentType, [In] MsoEditingType EditingType, [In] float X1, [In] float Y1, [In, Optional, DefaultParameterValue(0f)] float X2, [In, Optional, DefaultParameterValue(0f)] float Y2, [In, Optional, DefaultParameterValue(0f)] float X3, [In, Optional, DefaultParameterValue(0f)] float Y3);
        [return: MarshalAs(UnmanagedType.Interface)]
        [DispId(11)]
        Shape ConvertToShape();
    }
}
