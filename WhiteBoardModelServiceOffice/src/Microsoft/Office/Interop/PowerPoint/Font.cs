using Microsoft.Office.Core;
using System;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.PowerPoint
{
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [Guid("91493495-5A91-11CF-8700-00AA0060263B")]
    [TypeIdentifier]
    public interface Font
    {
        ColorFormat Color { [DispId(2003)] [return: MarshalAs(UnmanagedType.Interface)] get; }
        MsoTriState Bold { [DispId(2004)] get; [DispId(2004)] [param: In] set; }
        MsoTriState Italic { [DispId(2005)] get; [DispId(2005)] [param: In] set; }
        MsoTriState Underline { [DispId(2008)] get; [DispId(2008)] [param: In] set; }
        float Size { [DispId(2014)] get; [DispId(2014)] [param: In] set; }
        string Name { [return: MarshalAs(UnmanagedType.BStr)] [DispId(2015)] get; [DispId(2015)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }
    }
}
