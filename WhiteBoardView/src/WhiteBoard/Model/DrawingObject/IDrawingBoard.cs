using System;
using System.Collections.Generic;

namespace WhiteBoard.Model.DrawingObject
{
    /// <summary>
    /// 描画ボード
    /// </summary>
    public interface IDrawingBoard : ICloneable
    {
        /// <summary>
        /// 描画ボードタイプ
        /// </summary>
        DrawingBoardType Type { get; }

        /// <summary>
        /// 描画ページ一覧
        /// </summary>
        List<IDrawingPage> DrawingPages { get; }
    }
}
