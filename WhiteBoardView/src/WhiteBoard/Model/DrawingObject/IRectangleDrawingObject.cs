using System.Windows.Media;

namespace WhiteBoard.Model.DrawingObject
{
    /// <summary>
    /// 矩形描画オブジェクト
    /// </summary>
    public interface IRectangleDrawingObject : IShapeDrawingObject
    {
        Color FillColor { get; set; }

        double CornerRadius { get; set; }
    }
}
