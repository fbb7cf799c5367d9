using Microsoft.Office.Core;
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.PowerPoint
{
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [Guid("9149349D-5A91-11CF-8700-00AA0060263B")]
    [TypeIdentifier]
    public interface _Presentation
    {
        Application Application
        {
            [return: MarshalAs(UnmanagedType.Interface)]
            [DispId(2001)]
            get;
        }
        Slides Slides
        {
            [return: MarshalAs(UnmanagedType.Interface)]
            [DispId(2011)]
            get;
        }
        PageSetup PageSetup
        {
            [return: MarshalAs(UnmanagedType.Interface)]
            [DispId(2012)]
            get;
        }
        SlideShowSettings SlideShowSettings
        {
            [return: MarshalAs(UnmanagedType.Interface)]
            [DispId(2015)]
            get;
        }
        DocumentWindows Windows
        {
            [return: MarshalAs(UnmanagedType.Interface)]
            [DispId(2017)]
            get;
        }
        MsoTriState ReadOnly { [DispId(2023)] get; }
        string FullName { [return: MarshalAs(UnmanagedType.BStr)] [DispId(2024)] get; }
        string Name
        {
            [return: MarshalAs(UnmanagedType.BStr)]
            [DispId(2025)]
            get;
        }
        [DispId(2035)]
        void Save();
        [DispId(2036)]
        void SaveAs([In, MarshalAs(UnmanagedType.BStr)] string FileName, [In, Optional, DefaultParameterValue(PpSaveAsFileType.ppSaveAsDefault)] PpSaveAsFileType FileFormat, [In, Optional, DefaultParameterValue(MsoTriState.msoTriStateMixed)] MsoTriState EmbedTrueTypeFonts);
        [DispId(2039)]
        void Close();

        SlideShowWindow SlideShowWindow
        {
            [DispId(2047)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
        bool Final { [DispId(2104)] get; [param: In] [DispId(2104)] set; }
    }
}
