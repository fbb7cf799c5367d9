namespace WhiteBoard.Model.Service.Office
{
    public enum PPTError
    {
        Success = 0x0,
        NotInterface,
        StartSlideShow,
        CannotOpen,
        AlreadyOpened,
        CannotResume,
        AlreadyExist,
        AlreadyStarted,
        CannotWritableOpen,
        NoVisibleSlide,
        DifferentSlide,
        HasSoundOnWin8Ppt13,

        Unknown = -1
    }

    public enum PPTStatus
    {
        None = 0x0,
        Idle,
        Running,
        Suspended,
        STATUS_LAST_BLACK_DISPLAYED,
    }

    public enum SlideShowStartMode
    {
        Normal = 0x0,
        ConnectOtherSlides,
        OnlyMe,
    }

    public enum SlideShowStartResult
    {
        Cancel = -2,
        AlreadyStarted = PPTError.AlreadyStarted,
        NotFoundVisibleSlide = PPTError.NoVisibleSlide,
    }

    public enum PPTShapeType
    {
        None = 0,
        Triangle,
        OvalCallout,
        RectangularCallout,
        RightTriangle,
        Hexagon,
        RoundedRectangle,
        Diamond,
        Octagon,
        Parallelogram,
        Trapezoid,
        UpArrow,
        UpDownArrow,
        Star5point,
        Can,
        Cube,
        Star16point,
        DoubleBracket,
        DoubleBrace,
    }

    public enum PPtPenStyle
    {
        Solid = 0x0,
        Dot,
        Dash,
        DashDot,
        DashDotDot,
    }

    public enum PPtTipStyle
    {
        None = 0x0,
        Circle,
        Diamond,
        Triangle,
        SharpTriangle,
    }
}
