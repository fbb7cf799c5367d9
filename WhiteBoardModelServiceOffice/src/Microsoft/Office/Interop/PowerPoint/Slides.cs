using System;
using System.Collections;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.PowerPoint
{
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [Guid("91493469-5A91-11CF-8700-00AA0060263B")]
    [TypeIdentifier]
    public interface Slides : Collection, IEnumerable
    {
        [return: MarshalAs(UnmanagedType.Struct)]
        [DispId(10)]
        object _Index([In] int Index);
        int Count { [DispId(11)] get; }
        Slide this[[In, MarshalAs(UnmanagedType.Struct)] object Index]
        {
            [return: MarshalAs(UnmanagedType.Interface)]
            [DispId(0)]
            get;
        }
    }
}
