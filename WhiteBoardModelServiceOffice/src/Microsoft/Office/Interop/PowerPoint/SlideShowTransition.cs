using Microsoft.Office.Core;
using System;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.PowerPoint
{
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [Guid("91493471-5A91-11CF-8700-00AA0060263B")]
    [TypeIdentifier]
    public interface SlideShowTransition
    {
        PpEntryEffect EntryEffect
        {
            [DispId(2006)]
            get;
            [DispId(2006)]
            [param: In]
            set;
        }
        MsoTriState Hidden
        {
            [DispId(2007)]
            get;
            [DispId(2007)]
            [param: In]
            set;
        }
    }
}
