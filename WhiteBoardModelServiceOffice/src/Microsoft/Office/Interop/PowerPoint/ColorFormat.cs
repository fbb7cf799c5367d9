using Microsoft.Office.Core;
using System;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.PowerPoint
{
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [Guid("91493452-5A91-11CF-8700-00AA0060263B")]
    [TypeIdentifier]
    public interface ColorFormat
    {
        int RGB { [DispId(0)] get; [DispId(0)] [param: In] set; }
    }
}
