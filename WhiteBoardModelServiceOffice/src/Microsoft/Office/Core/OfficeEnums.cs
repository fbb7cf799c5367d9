namespace Microsoft.Office.Core
{
    public enum MsoTriState
    {
        msoTrue = -1,
        msoFalse = 0,
        msoCTrue = 1,
        msoTriStateToggle = -3,
        msoTriStateMixed = -2,
    }

    public enum MsoAutoShapeType
    {
        msoShapeRectangle = 1,
        msoShapeParallelogram = 2,
        msoShapeTrapezoid = 3,
        msoShapeDiamond = 4,
        msoShapeRoundedRectangle = 5,
        msoShapeOctagon = 6,
        msoShapeIsoscelesTriangle = 7,
        msoShapeRightTriangle = 8,
        msoShapeOval = 9,
        msoShapeHexagon = 10,
        msoShapeCan = 13,
        msoShapeCube = 14,
        msoShapeDoubleBracket = 26,
        msoShapeDoubleBrace = 27,
        msoShapeUpArrow = 35,
        msoShapeUpDownArrow = 38,
        msoShape5pointStar = 92,
        msoShape16pointStar = 94,
        msoShapeRectangularCallout = 105,
        msoShapeOvalCallout = 107,
    }

    public enum MsoTextOrientation
    {
        msoTextOrientationHorizontal = 1,
    }

    public enum MsoEditingType
    {
        msoEditingAuto = 0,
        msoEditingCorner = 1,
    }

    public enum MsoSegmentType
    {
        msoSegmentLine = 0,
        msoSegmentCurve = 1,
    }

    public enum MsoAnimTriggerType
    {
        msoAnimTriggerNone = 0,
        msoAnimTriggerOnPageClick = 1,
        msoAnimTriggerWithPrevious = 2,
        msoAnimTriggerAfterPrevious = 3,
        msoAnimTriggerOnShapeClick = 4,
    }

    public enum MsoLineDashStyle
    {
        msoLineSolid = 1,
        msoLineSquareDot = 2,
        msoLineRoundDot = 3,
        msoLineDash = 4,
        msoLineDashDot = 5,
        msoLineDashDotDot = 6,
    }

    public enum MsoArrowheadStyle
    {
        msoArrowheadNone = 1,
        msoArrowheadTriangle = 2,
        msoArrowheadOpen = 3,
        msoArrowheadStealth = 4,
        msoArrowheadDiamond = 5,
        msoArrowheadOval = 6,
    }
}
