namespace WhiteBoard.Model.DrawingObject
{
    /// <summary>
    /// 線種
    /// </summary>
    public enum PenStyle
    {
        Solid,
        Dot,
        Dash,
        DashDot,
        DashDotDot,
    }
}
