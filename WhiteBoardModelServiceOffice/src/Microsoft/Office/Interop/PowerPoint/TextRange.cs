using System;
using System.Collections;
using System.Reflection;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.PowerPoint
{
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [Guid("9149348F-5A91-11CF-8700-00AA0060263B")]
    [TypeIdentifier]
    [DefaultMember("Text")]
    public interface TextRange : Collection, IEnumerable
    {
        string Text
        {
            [return: MarshalAs(UnmanagedType.BStr)]
            [DispId(0)]
            get;
            [DispId(0)]
            [param: In]
            [param: MarshalAs(UnmanagedType.BStr)]
            set;
        }
        Font Font { [DispId(2022)] [return: MarshalAs(UnmanagedType.Interface)] get; }
    }
}
