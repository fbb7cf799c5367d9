using Microsoft.Office.Core;
using System;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.PowerPoint
{
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [Guid("9149345A-5A91-11CF-8700-00AA0060263B")]
    [TypeIdentifier]
    public interface SlideShowSettings
    {
        PpSlideShowAdvanceMode AdvanceMode
        {
            [DispId(2007)]
            get;
            [DispId(2007)]
            [param: In]
            set;
        }
        [return: MarshalAs(UnmanagedType.Interface)]
        [DispId(2008)]
        SlideShowWindow Run();
        MsoTriState LoopUntilStopped
        {
            [DispId(2009)]
            get;
            [DispId(2009)]
            [param: In]
            set;
        }
        PpSlideShowType ShowType
        {
            [DispId(2010)]
            get;
            [DispId(2010)]
            [param: In]
            set;
        }
        MsoTriState ShowWithNarration
        {
            [DispId(2011)]
            get;
            [DispId(2011)]
            [param: In]
            set;
        }
        MsoTriState ShowWithAnimation
        {
            [DispId(2012)]
            get;
            [DispId(2012)]
            [param: In]
            set;
        }
        PpSlideShowRangeType RangeType
        {
            [DispId(2014)]
            get;
            [DispId(2014)]
            [param: In]
            set;
        }
        MsoTriState ShowPresenterView
        {
            [DispId(2016)]
            get;
            [DispId(2016)]
            [param: In]
            set;
        }
    }
}
