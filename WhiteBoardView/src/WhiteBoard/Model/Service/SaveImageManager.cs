/*
 * Adds file export to the page manager by compositing a page's stacked bitmaps into one image and
 * writing it in the chosen format. The four format methods only pass their format to SaveImage.
 * SaveImage builds the image with CreateImage, picks the matching WPF encoder, writes to the path
 * and returns false on any failure. CreateImage reads only the page's in-memory bitmap list, never
 * its JPEG files.
 */
using System;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.IO;
using System.Windows;

namespace WhiteBoard.Model.Service
{
    /// <summary>
    /// 画像保存処理クラス
    /// </summary>
    internal class SaveImageManager : PageImageManager
    {
        /// <summary>
        /// 画像種別
        /// </summary>
        public enum ImageType
        {
            JPEG,
            PNG,
            BMP,
            TIFF
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public SaveImageManager()
        {
        }

        /// <summary>
        /// JPEG保存処理
        /// </summary>
        /// <param name="pageIndex">ページ番号</param>
        /// <param name="filePath">Jpegファイル保存パス</param>
        /// <returns>True：成功　False：失敗</returns>
        public bool SaveJPEG(int pageIndex, string filePath)
        {
            bool ret = true;
            ret = SaveImage(ImageType.JPEG, pageIndex, filePath);
            return ret;
        }

        /// <summary>
        /// PNG保存処理
        /// </summary>
        /// <param name="pageIndex">ページ番号</param>
        /// <param name="filePath">PNGファイル保存パス</param>
        /// <returns>True：成功　False：失敗</returns>
        public bool SavePNG(int pageIndex, string filePath)
        {
            bool ret = true;
            ret = SaveImage(ImageType.PNG, pageIndex, filePath);
            return ret;
        }

        /// <summary>
        /// BMP保存処理
        /// </summary>
        /// <param name="pageIndex">ページ番号</param>
        /// <param name="filePath">BMPファイル保存パス</param>
        /// <returns>True：成功　False：失敗</returns>
        public bool SaveBMP(int pageIndex, string filePath)
        {
            bool ret = true;
            ret = SaveImage(ImageType.BMP, pageIndex, filePath);
            return ret;
        }

        /// <summary>
        /// Tiff保存処理
        /// </summary>
        /// <param name="pageIndex">ページ番号</param>
        /// <param name="filePath">Tiffファイル保存パス</param>
        /// <returns>True：成功　False：失敗</returns>
        public bool SaveTIFF(int pageIndex, string filePath)
        {
            bool ret = true;
            ret = SaveImage(ImageType.TIFF, pageIndex, filePath);
            return ret;
        }

        /// <summary>
        /// 画像保存処理
        /// </summary>
        /// <param name="encMode">使用エンコード</param>
        /// <param name="pageIndex">ページ番号</param>
        /// <param name="filePath">画像ファイル保存パス</param>
        /// <returns>True：成功　False：失敗</returns>
        public bool SaveImage(ImageType encMode, int pageIndex, string filePath)
        {
            bool ret = true;
            try
            {
                //ページ情報から新しいビットマップを作成する
                var bitmap = CreateImage(pageIndex);
                if (bitmap == null)
                {
                    // A null image, from a bad index or a page without bitmaps, is turned into an
                    // exception so the catch below reports false.
                    throw new Exception();
                }

                //エンコーダー作成
                System.Windows.Media.Imaging.BitmapEncoder encoder = null;
                switch (encMode)
                {
                    case ImageType.JPEG:
                        encoder = new JpegBitmapEncoder();
                        break;
                    case ImageType.PNG:
                        encoder = new PngBitmapEncoder();
                        break;
                    case ImageType.BMP:
                        encoder = new BmpBitmapEncoder();
                        break;
                    case ImageType.TIFF:
                        encoder = new TiffBitmapEncoder();
                        break;
                    // None of the four enum values reaches this case. Only a cast value outside
                    // the enum falls back to JPEG.
                    default:
                        encoder = new JpegBitmapEncoder();
                        break;
                }

                //画像保存処理
                using (var stream = new FileStream(filePath, FileMode.Create))
                {
                    // Each save uses a new encoder with exactly one frame, so the written file
                    // holds a single image.
                    encoder.Frames.Add(BitmapFrame.Create(bitmap));
                    encoder.Save(stream);
                }
            }
            catch
            {
                // Any failure, including a path that cannot be written, returns false.
                ret = false;
            }
            return ret;
        }

        /// <summary>
        /// ページ情報の合成した画像を作成
        /// </summary>
        /// <param name="pageIndex">ページ番号</param>
        /// <returns>作成画像</returns>
        private BitmapSource CreateImage(int pageIndex)
        {
            RenderTargetBitmap renderTargetBitmap = null;
            try
            {
                //ページが存在しない場合は終了
                if (_pageImageList.Count <= pageIndex)
                {
                    // A negative index passes this check but throws in the indexer below. A
                    // disposed manager throws on the null list. Both are caught and return null.
                    throw new Exception();
                }

                //縦長に入っている描画画像リストを重ね合わせた画像を作成する
                var pagePoint = _pageImageList[pageIndex];

                //レンダーターゲットビットマップの作成に必要な画像の大きさを算出する
                int width = 0;
                // A width and height of zero mean no bitmap has been drawn yet. The first bitmap
                // fixes the canvas size and paints a white background.
                int heigth = 0;

                //一時的に使う描画ビジュアル作成
                DrawingVisual drawVisual = new DrawingVisual();

                //レンダーターゲットビットマップは重ねて最終的な画像にしていく
                using (DrawingContext dc = drawVisual.RenderOpen())
                {
                    //ビットマップイメージを重ねる
                    foreach (var one in pagePoint.BitmapList)
                    {
                        //最初の一枚でサイズを確定する
                        if (width == 0 && heigth == 0)
                        {
                            width = one.PixelWidth;
                            heigth = one.PixelHeight;
                            dc.DrawRectangle(Brushes.White, null, new Rect(0, 0, width, heigth));
                        }

                        //画像の縦横比から表示サイズと表示位置を算出する(これが必須)
                        double instW = (double)width / (double)one.PixelWidth;
                        // Each bitmap is scaled by the smaller of the two ratios so it fits the
                        // canvas with its aspect ratio kept, and is then centered along the other
                        // axis. For example, on a 1920x1080 canvas a 960x720 bitmap gives instW 2
                        // and instH 1.5. The else branch then scales by 1.5, giving 1440x1080 at
                        // x=240, y=0.
                        double instH = (double)heigth / (double)one.PixelHeight;
                        int w = 0;
                        int h = 0;
                        int x = 0;
                        int y = 0;

                        //長辺の少ない方を引き伸ばしサイズに設定する。
                        if (instW < instH)
                        {
                            // The width ratio is smaller, so the bitmap fills the width and is
                            // centered vertically. For example, a 1920x540 bitmap on a 1920x1080
                            // canvas gives 1920x540 at y=270.
                            w = (int)(one.PixelWidth * instW);
                            h = (int)(one.PixelHeight * instW);

                            //縦を中心にするので上から下げる
                            y = (int)((heigth - h) / 2);
                        }
                        else
                        {
                            w = (int)(one.PixelWidth * instH);
                            h = (int)(one.PixelHeight * instH);

                            //横を中心にするので左から下げる
                            x = (int)((width - w) / 2);
                        }

                        //ビットマップイメージを重ねる
                        dc.DrawImage(one, new Rect(x, y, w, h));
                    }
                }

                //描画ビジュアルからレンダリング済みのビットマップを作成する
                //※xdpiとydpiは適当にWPFの標準的な値にしたけど問題なし
                renderTargetBitmap = new RenderTargetBitmap(width, heigth, 96, 96, PixelFormats.Pbgra32);
                // The target has the first bitmap's pixel size at 96 DPI, so one drawing unit
                // above equals one pixel. If the page has no bitmaps, the size stays 0 and
                // creating the target throws, which the catch below handles.
                renderTargetBitmap.Render(drawVisual);
            }
            catch
            {
                // Every failure returns null, and SaveImage turns that null into false.
                renderTargetBitmap = null;
            }
            return renderTargetBitmap;
        }
    }
}
