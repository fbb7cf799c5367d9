using Microsoft.Office.Core;
using System;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.PowerPoint
{
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [Guid("91493479-5A91-11CF-8700-00AA0060263B")]
    [TypeIdentifier]
    public interface Shape
    {
        FillFormat Fill { [DispId(107)] [return: MarshalAs(UnmanagedType.Interface)] get; }
        LineFormat Line { [DispId(112)] [return: MarshalAs(UnmanagedType.Interface)] get; }
        float Rotation { [DispId(117)] get; [DispId(117)] [param: In] set; }
        string Name { [return: MarshalAs(UnmanagedType.BStr)] [DispId(115)] get; [DispId(115)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }
        TextFrame TextFrame { [DispId(121)] [return: MarshalAs(UnmanagedType.Interface)] get; }
    }
}
