namespace WhiteBoard.View
{
    /// <summary>
    /// 描画属性 (DrawingAttribute) の種類です。
    /// </summary>
    internal enum DrawingAttributeType
    {
        Stroke,
        Line,
        Rectangle,
        Ellipse,
        Triangle,
        RightTriangle,
        OvalCallout,
        Text,
    }
}
