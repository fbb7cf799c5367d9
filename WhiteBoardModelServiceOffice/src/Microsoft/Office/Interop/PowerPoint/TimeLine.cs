using System;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.PowerPoint
{
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [Guid("914934DC-5A91-11CF-8700-00AA0060263B")]
    [TypeIdentifier]
    public interface TimeLine
    {
        Sequence MainSequence
        {
            [return: MarshalAs(UnmanagedType.Interface)]
            [DispId(2003)]
            get;
        }
    }
}
