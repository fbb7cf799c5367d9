namespace WhiteBoard.View
{
    /// <summary>
    /// ペンに割り当てる描画ツールです (PenInfo.Tool)。
    /// </summary>
    internal enum DrawingTool
    {
        None,
        Pen,
        Marker,
        HLMarker,
        Eraser,
        Select,
        Scroll,
        TextInsert,
        Shape,
        RegionCapture,
        AutoChart,
    }
}
