using Microsoft.Office.Core;
using System;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.PowerPoint
{
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [Guid("91493456-5A91-11CF-8700-00AA0060263B")]
    [TypeIdentifier]
    public interface SlideShowWindows : Collection, System.Collections.IEnumerable
    {
        int Count { [DispId(11)] get; }
        SlideShowWindow this[[In] int Index]
        {
            [return: MarshalAs(UnmanagedType.Interface)]
            [DispId(0)]
            get;
        }
    }
}
