using System.Windows.Media;

namespace WhiteBoard.Model.DrawingObject
{
    /// <summary>
    /// 図形描画オブジェクト
    /// </summary>
    public interface IShapeDrawingObject : IDrawingObject
    {
        ShapeType ShapeType { get; }

        Color Color { get; set; }

        double Thickness { get; set; }

        PenStyle Style { get; set; }

        bool IsHighlighter { get; set; }
    }
}
