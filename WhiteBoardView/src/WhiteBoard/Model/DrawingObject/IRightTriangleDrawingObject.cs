namespace WhiteBoard.Model.DrawingObject
{
    /// <summary>
    /// 直角三角形描画オブジェクト
    /// </summary>
    public interface IRightTriangleDrawingObject : ITriangleDrawingObject
    {
    }
}
