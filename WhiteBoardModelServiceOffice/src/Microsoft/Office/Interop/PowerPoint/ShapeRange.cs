using Microsoft.Office.Core;
using System;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.PowerPoint
{
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [Guid("9149347A-5A91-11CF-8700-00AA0060263B")]
    [TypeIdentifier]
    public interface ShapeRange : System.Collections.IEnumerable
    {
        float Rotation { [DispId(117)] get; [DispId(117)] [param: In] set; }
        [return: MarshalAs(UnmanagedType.Interface)]
        [DispId(2023)]
        Shape Group();
    }
}
