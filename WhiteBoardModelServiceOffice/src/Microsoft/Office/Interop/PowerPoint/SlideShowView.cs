using Microsoft.Office.Core;
using System;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.PowerPoint
{
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [Guid("91493459-5A91-11CF-8700-00AA0060263B")]
    [TypeIdentifier]
    public interface SlideShowView
    {
        [DispId(2017)]
        void First();
        [DispId(2018)]
        void Last();
        [DispId(2019)]
        void Next();
        [DispId(2020)]
        void Previous();
        [DispId(2021)]
        void GotoSlide([In] int Index, [In, Optional, DefaultParameterValue(MsoTriState.msoTrue)] MsoTriState ResetSlide);
        [DispId(2024)]
        void ResetSlideTime();
        [DispId(2025)]
        void Exit();
        int CurrentShowPosition { [DispId(2027)] get; }
        [DispId(2028)]
        void GotoClick([In] int Index);
        [DispId(2029)]
        int GetClickIndex();
        [DispId(2030)]
        int GetClickCount();
        [DispId(2031)]
        bool FirstAnimationIsAutomatic();
    }
}
