using System.IO;

namespace WhiteBoard.Model.DrawingObject
{
    /// <summary>
    /// 画像描画オブジェクト
    /// </summary>
    public interface IImageDrawingObject : IDrawingObject
    {
        string ImageFileName { get; set; }

        string ImageCacheFileName { get; set; }

        MemoryStream ImageData { get; set; }
    }
}
