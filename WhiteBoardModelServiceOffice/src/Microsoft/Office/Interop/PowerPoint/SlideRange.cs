using System;
using System.Collections;
using System.Reflection;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.PowerPoint
{
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [Guid("9149346B-5A91-11CF-8700-00AA0060263B")]
    [TypeIdentifier]
    [DefaultMember("Item")]
    public interface SlideRange : IEnumerable
    {
        [return: MarshalAs(UnmanagedType.Struct)]
        [DispId(10)]
        object _Index([In] int Index);
        int Count {
            [DispId(11)]
            get;
        }
    }
}
