using Microsoft.Office.Core;
using System;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.PowerPoint
{
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [Guid("91493480-5A91-11CF-8700-00AA0060263B")]
    [TypeIdentifier]
    public interface LineFormat
    {
        MsoArrowheadStyle BeginArrowheadStyle { [DispId(102)] get; [DispId(102)] [param: In] set; }
        MsoLineDashStyle DashStyle { [DispId(104)] get; [DispId(104)] [param: In] set; }
        MsoArrowheadStyle EndArrowheadStyle { [DispId(106)] get; [DispId(106)] [param: In] set; }
        ColorFormat ForeColor { [DispId(108)] [return: MarshalAs(UnmanagedType.Interface)] get; }
        float Transparency { [DispId(111)] get; [DispId(111)] [param: In] set; }
        MsoTriState Visible { [DispId(112)] get; [DispId(112)] [param: In] set; }
        float Weight { [DispId(113)] get; [DispId(113)] [param: In] set; }
    }
}
