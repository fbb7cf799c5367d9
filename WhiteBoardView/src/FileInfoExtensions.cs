using System;
using System.IO;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace WhiteBoard.View
{
    /// <summary>
    /// 画像を読み込むときの色の形式です。
    /// </summary>
    internal enum ColorFormats
    {
        /// <summary>
        /// 32 ビット RGB (アルファなし)
        /// </summary>
        RGB,
    }

    /// <summary>
    /// 画像ファイルを ImageSource として読み込む拡張メソッドです。
    /// </summary>
    internal static class FileInfoExtensions
    {
        /// <summary>
        /// 画像ファイルを読み込みます。ファイルはロックしたままにしません。
        /// </summary>
        /// <param name="file">画像ファイル</param>
        /// <param name="freeze">読み込んだ画像を固定して他のスレッドから使えるようにするか</param>
        /// <param name="format">色の形式</param>
        public static ImageSource ToImageSource(this FileInfo file, bool freeze, ColorFormats format)
        {
            var image = new BitmapImage();
            image.BeginInit();
            image.CacheOption = BitmapCacheOption.OnLoad;
            image.UriSource = new Uri(file.FullName);
            image.EndInit();

            BitmapSource source = image;
            if (format == ColorFormats.RGB && image.Format != PixelFormats.Bgr32)
            {
                source = new FormatConvertedBitmap(image, PixelFormats.Bgr32, null, 0);
            }
            if (freeze)
            {
                source.Freeze();
            }
            return source;
        }
    }
}
