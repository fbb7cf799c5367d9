namespace WhiteBoard.Model.DrawingObject
{
    /// <summary>
    /// 描画オブジェクトタイプ
    /// </summary>
    public enum DrawingObjectType
    {
        None,
        Stroke,
        Shape,
        Text,
        Image,
        Group,
    }
}
