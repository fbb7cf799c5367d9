using System.Windows.Media;

namespace WhiteBoard.Model.DrawingObject
{
    /// <summary>
    /// カラーボード
    /// </summary>
    public interface IColorDrawingBoard : IDrawingBoard
    {
        /// <summary>
        /// 描画ボード色
        /// </summary>
        Color Color { get; set; }
    }
}
