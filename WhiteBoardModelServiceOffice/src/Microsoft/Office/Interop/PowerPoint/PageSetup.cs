using Microsoft.Office.Core;
using System;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.PowerPoint
{
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [Guid("91493466-5A91-11CF-8700-00AA0060263B")]
    [TypeIdentifier]
    public interface PageSetup
    {
        float SlideHeight { [DispId(2004)] get; }
        float SlideWidth { [DispId(2005)] get; }
    }
}
