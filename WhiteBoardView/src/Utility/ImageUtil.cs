using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;

namespace WhiteBoard.View.Utility
{
    /// <summary>
    /// ビットマップの読み込みと拡大縮小のユーティリティです。
    /// </summary>
    internal static class ImageUtil
    {
        /// <summary>
        /// 画像ファイルを読み込みます。ファイルはロックしたままにしません。
        /// </summary>
        /// <param name="path">画像ファイルのパス</param>
        public static Bitmap LoadBitmap(string path)
        {
            using (var stream = new MemoryStream(File.ReadAllBytes(path)))
            using (var image = Image.FromStream(stream))
            {
                return new Bitmap(image);
            }
        }

        /// <summary>
        /// 指定した大きさに拡大縮小したビットマップを作成します (元のビットマップはそのまま残ります)。
        /// </summary>
        public static Bitmap ResizeBitmap(Bitmap bitmap, Size size)
        {
            return ResizeBitmap(bitmap, size.Width, size.Height);
        }

        /// <summary>
        /// 指定した大きさに拡大縮小したビットマップを作成します (元のビットマップはそのまま残ります)。
        /// </summary>
        public static Bitmap ResizeBitmap(Bitmap bitmap, int width, int height)
        {
            var resized = new Bitmap(width, height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            using (var g = Graphics.FromImage(resized))
            {
                g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                g.PixelOffsetMode = PixelOffsetMode.HighQuality;
                g.DrawImage(bitmap, new Rectangle(0, 0, width, height));
            }
            return resized;
        }
    }
}
