namespace WhiteBoard.Model.DrawingObject
{
    /// <summary>
    /// 図形タイプ
    /// </summary>
    public enum ShapeType
    {
        None,
        Line,
        Rectangle,
        Ellipse,
        Polyline,
        Polygon,
        Path,
        Triangle,
        OvalCallout,
        RightTriangle,
        Geometry,
    }
}
