using Microsoft.Office.Core;
using Microsoft.Office.Interop.PowerPoint;
using System;
using System.Collections;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.PowerPoint
{
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [Guid("91493475-5A91-11CF-8700-00AA0060263B")]
    [TypeIdentifier]
    public interface Shapes : IEnumerable
    {
        int Count { [DispId(2)]get; }
        Shape this[[In, MarshalAs(UnmanagedType.Struct)] object Index]
        {
            [return: MarshalAs(UnmanagedType.Interface)] [DispId(0)]
            get;
        }
        [return: MarshalAs(UnmanagedType.Interface)]
        [DispId(17)]
        Shape AddShape([In] MsoAutoShapeType Type, [In] float Left, [In] float Top, [In] float Width, [In] float Height);
        [return: MarshalAs(UnmanagedType.Interface)]
        [DispId(19)]
        Shape AddTextbox([In] MsoTextOrientation Orientation, [In] float Left, [In] float Top, [In] float Width, [In] float Height);
        [return: MarshalAs(UnmanagedType.Interface)]
        [DispId(14)]
        Shape AddLine([In] float BeginX, [In] float BeginY, [In] float EndX, [In] float EndY);
        [return: MarshalAs(UnmanagedType.Interface)]
        [DispId(20)]
        FreeformBuilder BuildFreeform([In] MsoEditingType EditingType, [In] float X1, [In] float Y1);
        [return: MarshalAs(UnmanagedType.Interface)]
        [DispId(2003)]
        ShapeRange Range([Optional, In, MarshalAs(UnmanagedType.Struct)] object Index);
    }
}
