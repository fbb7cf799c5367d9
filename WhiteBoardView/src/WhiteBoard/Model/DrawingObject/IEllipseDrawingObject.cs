using System.Windows.Media;

namespace WhiteBoard.Model.DrawingObject
{
    /// <summary>
    /// 楕円描画オブジェクト
    /// </summary>
    public interface IEllipseDrawingObject : IShapeDrawingObject
    {
        Color FillColor { get; set; }
    }
}
