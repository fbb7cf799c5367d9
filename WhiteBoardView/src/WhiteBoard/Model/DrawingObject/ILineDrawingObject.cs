using System.Windows;

namespace WhiteBoard.Model.DrawingObject
{
    /// <summary>
    /// 直線描画オブジェクト
    /// </summary>
    public interface ILineDrawingObject : IShapeDrawingObject
    {
        Point StartPosition { get; set; }

        Point EndPosition { get; set; }

        TipStyle StartTipStyle { get; set; }

        TipStyle EndTipStyle { get; set; }
    }
}
