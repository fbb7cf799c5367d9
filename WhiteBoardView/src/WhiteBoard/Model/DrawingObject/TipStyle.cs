namespace WhiteBoard.Model.DrawingObject
{
    /// <summary>
    /// 線の端点の形状
    /// </summary>
    public enum TipStyle
    {
        None,
        Circle,
        Diamond,
        Triangle,
        SharpTriangle,
    }
}
