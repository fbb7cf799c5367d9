/*
 * Holds the images of one page, either as in-memory bitmaps or as JPEG files written to the common
 * documents folder. It also keeps the page orientation and the pixel size of a first image. Each
 * add method sets that size only when its own list is empty, so adding to both lists can overwrite
 * it. Reset empties the bitmap list and deletes the JPEG files it wrote. Disposing calls Reset and
 * then drops both lists, after which the add methods return false.
 */
using System;
using System.Collections.Generic;
using System.Text;
using WpfApplicationFramework;
using System.Windows.Media.Imaging;

namespace WhiteBoard.Model.Service
{
    /// <summary>
    /// ページイメージ情報
    /// </summary>
    internal class PageImageInfo : DisposableObject
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="isLandscape">True：横向き　False：縦向き</param>
        public PageImageInfo(bool isLandscape)
        {
            this.BitmapList = new List<BitmapSource>();
            this.JpegFileList = new List<string>();
            this.IsLandscape = isLandscape;
        }

        /// <summary>
        /// [OnDispose]リソース解放(マネージリソース)
        /// </summary>
        protected override void OnDisposeManagedResource()
        {
            // Reset has to run before the lists are set to null, or the temporary JPEG files would
            // be left on disk.
            this.Reset();
            this.BitmapList = null;
            this.JpegFileList = null;
            base.OnDisposeManagedResource();
        }

        /// <summary>
        /// 描画ページビットマップ一覧
        /// </summary>
        public List<BitmapSource> BitmapList { get; private set; }

        /// <summary>
        /// 描画ページJpeg一覧
        /// </summary>
        public List<string> JpegFileList { get; private set; }

        /// <summary>
        /// ドキュメント向き
        /// </summary>
        public bool IsLandscape { get; private set; }

        /// <summary>
        /// 一枚目のイメージの幅
        /// </summary>
        public int FirstImageWidth { get; set; }

        /// <summary>
        /// 一枚目のイメージの高さ
        /// </summary>
        public int FirstImageHeight { get; set; }

        /// <summary>
        /// ビットマップイメージを追加する。(メモリ上衣負担がかかる場合がある)
        /// </summary>
        /// <param name="bitmap">追加画像</param>
        /// <returns>結果(true:成功　False：失敗)</returns>
        public bool AddBitmapSource(BitmapSource bitmap)
        {
            try
            {
                if (bitmap != null)
                {
                    // Only the first bitmap sets the size. For example, adding 1920x1080 and then
                    // 800x600 leaves FirstImageWidth at 1920 and FirstImageHeight at 1080. A null
                    // bitmap is skipped but still reports true.
                    if (this.BitmapList.Count == 0)
                    {
                        this.FirstImageWidth = bitmap.PixelWidth;
                        this.FirstImageHeight = bitmap.PixelHeight;
                    }
                    this.BitmapList.Add(bitmap);
                }
                return true;
            }
            catch (Exception)
            {
                // This is also reached after disposal, when BitmapList is null.
                return false;
            }
        }

        /// <summary>
        /// ビットマップイメージをジェーペグ化する(メモリに大きな負担がかかるので)
        /// </summary>
        /// <param name="bitmap">追加画像</param>
        /// <returns>結果(true:成功　False：失敗)</returns>
        public bool AddBitmapSourceToJpeg(BitmapSource bitmap)
        {
            try
            {
                if (bitmap != null)
                {
                    //ファイルパスを設定
                    var tmpPath = new StringBuilder(260);
                    // Writes the common documents folder path into tmpPath, whose capacity of 260
                    // matches the Windows MAX_PATH buffer size.
                    WhiteBoard.Model.Utility.PInvokeUtil.SHGetFolderPath(IntPtr.Zero, Model.Utility.PInvokeUtil.SpecialFolderCSIDL.CSIDL_COMMON_DOCUMENTS, IntPtr.Zero, 0, tmpPath);
                    string appDocument = tmpPath.ToString();
                    string tmpFileName;
                    int index = 0;
                    if (!System.IO.Directory.Exists(appDocument))
                    {
                        System.IO.Directory.CreateDirectory(appDocument);
                    }
                    // Tries WhiteBoard_0.tmp.jpg, WhiteBoard_1.tmp.jpg and so on, and stops at the
                    // first name that does not exist, so existing files are not overwritten. For
                    // example, with _0 and _1 present, the new file is _2.
                    do
                    {
                        tmpFileName = System.IO.Path.Combine(appDocument, string.Format("WhiteBoard_{0}.tmp.jpg", index++));
                    } while (System.IO.File.Exists(tmpFileName));

                    //画像保存
                    var encoder = new System.Windows.Media.Imaging.JpegBitmapEncoder()
                    {
                        FlipHorizontal = false,
                        FlipVertical = false,
                        QualityLevel = 100,
                        Rotation = Rotation.Rotate0,
                    };
                    using (var stream = new System.IO.FileStream(tmpFileName, System.IO.FileMode.Create))
                    {
                        //レイヤー内にビットマップを追加
                        encoder.Frames.Add(BitmapFrame.Create(bitmap));

                        //エンコード
                        encoder.Save(stream);
                    }

                    //一枚目のレイアーならサイズを保持
                    if (this.JpegFileList.Count == 0)
                    {
                        this.FirstImageWidth = bitmap.PixelWidth;
                        this.FirstImageHeight = bitmap.PixelHeight;
                    }
                    // The path is recorded only after the encoder has saved and the stream is
                    // closed.
                    this.JpegFileList.Add(tmpFileName);
                }
                return true;
            }
            catch (Exception)
            {
                // A failure in the path lookup, directory creation or encoding returns false
                // without adding a path to the list.
                return false;
            }
        }

        /// <summary>
        /// ページ内イメージクリアー処理
        /// </summary>
        public void Reset()
        {
            //イメージを全て削除する。
            if (this.BitmapList != null)
            {
                this.BitmapList.Clear();
            }
            if (this.JpegFileList != null)
            {
                foreach (var file in this.JpegFileList)
                {
                    // Each file gets its own try, so one file that cannot be deleted does not stop
                    // deletion of the rest. The list is cleared in every case.
                    try
                    {
                        if (System.IO.File.Exists(file))
                        {
                            System.IO.File.Delete(file);
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
                this.JpegFileList.Clear();
            }
        }
    }
}
