using Microsoft.Office.Core;
using System;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.PowerPoint
{
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [Guid("9149347E-5A91-11CF-8700-00AA0060263B")]
    [TypeIdentifier]
    public interface FillFormat
    {
        MsoTriState Visible { [DispId(113)] get; [DispId(113)] [param: In] set; }
    }
}
