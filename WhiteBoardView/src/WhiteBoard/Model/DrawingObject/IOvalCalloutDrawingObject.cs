namespace WhiteBoard.Model.DrawingObject
{
    /// <summary>
    /// 吹き出し描画オブジェクト
    /// </summary>
    public interface IOvalCalloutDrawingObject : ITriangleDrawingObject
    {
    }
}
