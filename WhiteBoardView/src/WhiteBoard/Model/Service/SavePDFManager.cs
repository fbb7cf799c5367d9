/*
 * Writes page images held by the PageImageManager base class to a PDF through libHaru.
 * AddBitmapSource stores a page's bitmap as JPEG through its PageImageInfo. SavePage and
 * SaveAllPage then call SaveImage, which builds one PDF page per stored page and draws every JPEG
 * of that page over the whole page. The document is saved to a uniquely numbered temporary file in
 * the shared Documents folder, then copied or moved to the target path. Failures become false,
 * except OutOfMemoryException, which reaches the caller.
 */
using System;
using System.IO;
using System.Text;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using HPdf;
using WhiteBoard.Model.Utility;
using WpfApplicationFramework;

namespace WhiteBoard.Model.Service
{
    internal class SavePDFManager : PageImageManager
    {
        public SavePDFManager()
            : base()
        {

        }

        #region PageImageManager

        /// <summary>
        /// 現在管理しているページイメージに、指定のIndexのページイメージを追加する
        /// </summary>
        /// <param name="pageIndex">対象のページのIndex</param>
        /// <param name="src">追加するイメージ</param>
        /// <returns></returns>
        public override bool AddBitmapSource(int pageIndex, BitmapSource src)
        {
            // _pageImageList comes from the base class; without a list nothing can be added, and
            // the call reports failure.
            if (_pageImageList == null)
            {
                return false;
            }
            bool success = true;
            try
            {
                // Any exception here, including an index outside the list, is turned into false.
                success = _pageImageList[pageIndex].AddBitmapSourceToJpeg(src);
            }
            catch (Exception)
            {

                success = false;
            }

            return success;
        }
        #endregion

        /// <summary>
        /// 指定のページイメージの簡易PDFを保存する
        /// </summary>
        /// <returns>処理の成功/失敗</returns>
        public bool SavePage(int pageIndex, String filePath)
        {
            bool success = true;
            try
            {

                // Other failures arrive from SaveImage as false; only OutOfMemoryException
                // propagates.
                success = SaveImage(pageIndex, filePath);
            }
            catch (OutOfMemoryException) { throw; }

            return success;
        }

        /// <summary>
        /// 全てのページイメージの簡易PDFを保存する
        /// </summary>
        /// <returns>処理の成功/失敗</returns>
        public bool SaveAllPage(String filePath)
        {
            bool success = true;
            try
            {

                // -1 tells SaveImage to write every stored page into one document.
                success = SaveImage(-1, filePath);
            }
            catch (OutOfMemoryException) { throw; }
            return success;
        }

        /// <summary>
        /// 簡易PDFを保存する
        /// </summary>
        /// <param name="pageIndex">保存したいページを指定する 負の値(-1)なら全ページを保存する</param>
        /// <param name="filePath">保存するファイル名</param>
        /// <returns>処理の成功/失敗</returns>
        private bool SaveImage(int pageIndex, String filePath)
        {
            bool success = true;
            try
            {
                // A new document is created on every call, so repeated saves never share pages.
                HPdfDoc pdfDoc = new HPdfDoc();
                pdfDoc.SetCompressionMode(0x0F);


                // Any negative index selects all pages; a non-negative index past the end throws
                // and ends as false.
                if (pageIndex < 0)
                {
                    for (int i = 0; i < _pageImageList.Count; i++)
                    {
                        PageImageInfo pageImage = _pageImageList[i];

                        HPdfPage pdfPage = pdfDoc.AddPage();
                        // Page size comes from the page's first image, and each JPEG is stretched
                        // to that size at the origin, so later images in JpegFileList are drawn
                        // over earlier ones.
                        pdfPage.SetWidth(pageImage.FirstImageWidth);
                        pdfPage.SetHeight(pageImage.FirstImageHeight);

                        foreach (string filename in pageImage.JpegFileList)
                        {

                            HPdfImage image = pdfDoc.LoadJpegImageFromFile(filename);

                            pdfPage.DrawImage(
                                image,
                                0,
                                0,
                                pageImage.FirstImageWidth,
                                pageImage.FirstImageHeight);
                        }
                    }
                }
                else
                {
                    PageImageInfo pageImage = _pageImageList[pageIndex];

                    HPdfPage pdfPage = pdfDoc.AddPage();
                    pdfPage.SetWidth(pageImage.FirstImageWidth);
                    pdfPage.SetHeight(pageImage.FirstImageHeight);

                    foreach (string filename in pageImage.JpegFileList)
                    {

                        HPdfImage image = pdfDoc.LoadJpegImageFromFile(filename);

                        pdfPage.DrawImage(
                            image,
                            0,
                            0,
                            pageImage.FirstImageWidth,
                            pageImage.FirstImageHeight);
                    }
                }


                StringBuilder pathBuild = new StringBuilder(260);
                // The temporary file goes in the shared Documents folder, found through
                // CSIDL_COMMON_DOCUMENTS; the folder is created if it is missing.
                PInvokeUtil.SHGetFolderPath(IntPtr.Zero, PInvokeUtil.SpecialFolderCSIDL.CSIDL_COMMON_DOCUMENTS, IntPtr.Zero, 0, pathBuild);
                string rootpath = pathBuild.ToString();
                string writepath;
                int fileindex = 0;

                if (!Directory.Exists(rootpath))
                {
                    Directory.CreateDirectory(rootpath);
                }

                do
                {
                    // Tries WhiteBoard_0.tmp.pdf, then WhiteBoard_1.tmp.pdf and so on until a name
                    // is free, so a leftover temporary file is never overwritten.
                    writepath = Path.Combine(rootpath, String.Format("WhiteBoard_{0}.tmp.pdf", fileindex++));
                }
                while (File.Exists(writepath));


                // 一時ファイルに保存してから出力先へコピーする

                pdfDoc.SaveToFile(writepath);

                // An existing target is overwritten by copy and the temporary file is deleted;
                // otherwise the file is moved, since File.Move fails when the destination exists.
                if (File.Exists(filePath))
                {
                    File.Copy(writepath, filePath, true);
                    File.Delete(writepath);
                }
                else
                {
                    File.Move(writepath, filePath);
                }
            }
            catch (OutOfMemoryException) { throw; }
            catch (Exception)
            {
                // Any other failure, including an unwritable target path, yields false.
                success = false;
            }

            return success;
        }

        /// <summary>
        /// 保持しているすべてのページイメージの中から指定のページのイメージを生成する
        /// </summary>
        /// <param name="pageIndex">対象のページインデックス</param>
        /// <returns>ビットマップ</returns>
        private BitmapSource CreateImage(int pageIndex)
        {
            RenderTargetBitmap bmp = null;
            try
            {
                // An index at or past the end is turned into an exception so the method returns
                // null; a negative index throws from the indexer and ends the same way.
                if (_pageImageList.Count <= pageIndex)
                {
                    throw new Exception();
                }

                PageImageInfo imageInfo = _pageImageList[pageIndex];
                // A single bitmap is returned as it is, without rendering into a new
                // RenderTargetBitmap.
                if (imageInfo.BitmapList.Count == 1)
                {
                    //ページデータが一つならそのページデータを返す。
                    return imageInfo.BitmapList[0];
                }

                int width = 0;
                int height = 0;

                DrawingVisual drawVisual = new DrawingVisual();
                using (DrawingContext dc = drawVisual.RenderOpen())
                {
                    foreach (BitmapSource src in imageInfo.BitmapList)
                    {
                        // Only the first bitmap sets the canvas size and white background; with an
                        // empty BitmapList both sizes stay 0, the RenderTargetBitmap constructor
                        // throws, and the result is null.
                        if (width == 0 && height == 0)
                        {
                            width = src.PixelWidth;
                            height = src.PixelHeight;

                            dc.DrawRectangle(Brushes.White, null, new System.Windows.Rect(0, 0, width, height));
                        }

                        // The smaller of the two fit factors keeps the aspect ratio. E.g. a
                        // 1920x1080 canvas and a 1280x1024 bitmap give 1.5 and 1.0546875, so the
                        // bitmap is drawn 1350x1080 at x = 285.
                        double scaleX = (double)width / (double)src.PixelWidth;
                        double scaleY = (double)height / (double)src.PixelHeight;

                        int w = 0, h = 0, x = 0, y = 0;

                        if (scaleX < scaleY)
                        {
                            w = (int)(src.PixelWidth * scaleX);
                            h = (int)(src.PixelHeight * scaleX);

                            y = (height - h) / 2;
                        }
                        else
                        {
                            w = (int)(src.PixelWidth * scaleY);
                            h = (int)(src.PixelHeight * scaleY);

                            x = (width - w) / 2;
                        }
                        dc.DrawImage(src, new System.Windows.Rect(x, y, w, h));
                    }
                }

                // Rendered at 96 DPI, so one drawing unit maps to one pixel of the result.
                bmp = new RenderTargetBitmap(width, height, 96, 96, PixelFormats.Pbgra32);
                bmp.Render(drawVisual);
            }
            catch (OutOfMemoryException) { throw; }
            catch (Exception)
            {
                bmp = null;
            }

            return bmp;
        }
    }
}
