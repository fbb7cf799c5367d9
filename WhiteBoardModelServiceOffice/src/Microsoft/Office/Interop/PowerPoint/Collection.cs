using Microsoft.Office.Core;
using System;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.PowerPoint
{
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [Guid("91493450-5A91-11CF-8700-00AA0060263B")]
    [TypeIdentifier]
    public interface Collection
    {
    }
}
