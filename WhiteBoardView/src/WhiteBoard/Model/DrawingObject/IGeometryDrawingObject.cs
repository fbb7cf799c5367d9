namespace WhiteBoard.Model.DrawingObject
{
    /// <summary>
    /// ジオメトリ描画オブジェクト
    /// </summary>
    public interface IGeometryDrawingObject : IShapeDrawingObject
    {
    }
}
