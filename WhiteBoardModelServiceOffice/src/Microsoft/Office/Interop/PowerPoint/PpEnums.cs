namespace Microsoft.Office.Interop.PowerPoint
{
    public enum PpSlideShowAdvanceMode
    {
        ppSlideShowManualAdvance = 1,
        ppSlideShowUseSlideTimings = 2,
        ppSlideShowRehearseNewTimings = 3,
    }

    public enum PpSlideShowType
    {
        ppShowTypeSpeaker = 1,
        ppShowTypeWindow = 2,
        ppShowTypeKiosk = 3,
    }

    public enum PpSlideShowRangeType
    {
        ppShowAll = 1,
        ppShowSlideRange = 2,
        ppShowNamedSlideShow = 3,
    }

    public enum PpEntryEffect
    {
        ppEffectNone = 0,
    }

    public enum PpAutoSize
    {
        ppAutoSizeNone = 0,
        ppAutoSizeShapeToFitText = 1,
    }

    public enum PpSaveAsFileType
    {
        ppSaveAsPresentation = 1,
        ppSaveAsDefault = 11,
    }
}
