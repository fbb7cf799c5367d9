using System.Windows.Media;

namespace WhiteBoard.Model.DrawingObject
{
    /// <summary>
    /// 文字列描画オブジェクト
    /// </summary>
    public interface ITextDrawingObject : IDrawingObject
    {
        string Text { get; set; }

        Color Color { get; set; }

        string FontFamilyName { get; set; }

        double FontSize { get; set; }

        System.Drawing.FontStyle FontStyle { get; set; }

        bool IsHighlighter { get; set; }
    }
}
