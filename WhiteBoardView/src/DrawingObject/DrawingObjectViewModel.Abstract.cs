using System.Drawing.Drawing2D;
using System.Windows;

namespace WhiteBoard.View.DrawingObject
{
    internal abstract partial class DrawingObjectViewModel
    {
        /// <summary>
        /// 操作ハンドルを含めた描画オブジェクトの位置と操作ハンドルを求めます (種類ごとに実装します)。
        /// </summary>
        /// <param name="handles">操作ハンドルのリスト</param>
        /// <returns>操作ハンドルを含めた描画オブジェクトの位置</returns>
        protected abstract Rect OnGetSelectionBounds(out SelectionHandleInfo[] handles);

        /// <summary>
        /// 描画オブジェクトの形をグラフィックパスに加えます (種類ごとに実装します)。
        /// </summary>
        protected internal abstract void OnGetGraphicsPath(GraphicsPath graphPath, Vector? trans, Size? scale, double? angle, Point? offset, double magnification, Rect? bounds, float outlineMargin, float outlineMargin2);
    }
}
