using Microsoft.Office.Core;
using System;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.PowerPoint
{
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [Guid("91493484-5A91-11CF-8700-00AA0060263B")]
    [TypeIdentifier]
    public interface TextFrame
    {
        TextRange TextRange
        {
            [DispId(2004)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
        PpAutoSize AutoSize
        {
            [DispId(2008)]
            get;
            [DispId(2008)]
            [param: In]
            set;
        }
        MsoTriState WordWrap
        {
            [DispId(2009)]
            get;
            [DispId(2009)]
            [param: In]
            set;
        }
    }
}
