using Microsoft.Office.Core;
using System;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.PowerPoint
{
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [Guid("91493462-5A91-11CF-8700-00AA0060263B")]
    [TypeIdentifier]
    public interface Presentations : Collection, System.Collections.IEnumerable
    {
        int Count { [DispId(11)] get; }
        Presentation this[[In, MarshalAs(UnmanagedType.Struct)] object Index]
        {
            [return: MarshalAs(UnmanagedType.Interface)]
            [DispId(0)]
            get;
        }
        [return: MarshalAs(UnmanagedType.Interface)]
        [DispId(2005)]
        Presentation Open([In, MarshalAs(UnmanagedType.BStr)] string FileName, [In, Optional, DefaultParameterValue(MsoTriState.msoFalse)] MsoTriState ReadOnly, [In, Optional, DefaultParameterValue(MsoTriState.msoFalse)] MsoTriState Untitled, [In, Optional, DefaultParameterValue(MsoTriState.msoTrue)] MsoTriState WithWindow);
    }
}
