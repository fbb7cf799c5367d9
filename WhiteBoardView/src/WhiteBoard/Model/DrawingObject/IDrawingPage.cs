using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Media;

namespace WhiteBoard.Model.DrawingObject
{
    /// <summary>
    /// 描画ページ
    /// </summary>
    public interface IDrawingPage : ICloneable
    {
        /// <summary>
        /// 背景タイプ
        /// </summary>
        BackgroundType BackgroundType { get; set; }

        /// <summary>
        /// 背景テンプレート番号
        /// </summary>
        int BackgroundTemplateNumber { get; set; }

        /// <summary>
        /// 背景画像ファイル名
        /// </summary>
        string BackgroundFileName { get; set; }

        /// <summary>
        /// 背景色
        /// </summary>
        Color BackgroundColor { get; set; }

        /// <summary>
        /// 描画オブジェクト一覧
        /// </summary>
        IList<IDrawingObject> DrawingObjects { get; }

        /// <summary>
        /// サムネイル画像
        /// </summary>
        MemoryStream Thumbnail { get; set; }
    }
}
