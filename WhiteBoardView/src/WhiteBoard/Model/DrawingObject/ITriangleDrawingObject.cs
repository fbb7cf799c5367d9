using System.Windows.Media;

namespace WhiteBoard.Model.DrawingObject
{
    /// <summary>
    /// 三角形描画オブジェクト
    /// </summary>
    public interface ITriangleDrawingObject : IShapeDrawingObject
    {
        Color FillColor { get; set; }

        double CornerRadius { get; set; }
    }
}
