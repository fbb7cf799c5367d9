/*
 * Keeps an ordered list of per-page image holders addressed by index, and adds, deletes and clears
 * pages and routes bitmaps to them. A page is disposed when it is deleted, cleared, or when the
 * manager is disposed. Disposing the manager also nulls the list, after which each method returns
 * -1, false or nothing. A bad index is caught and reported as false instead of being thrown. A
 * static helper captures the primary screen through the clipboard.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using WpfApplicationFramework;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Forms;

namespace WhiteBoard.Model.Service
{
    /// <summary>
    /// ページイメージ管理クラス
    /// </summary>
    internal class PageImageManager : DisposableObject
    {
        /// <summary>
        /// ページ情報リスト
        /// </summary>
        protected List<PageImageInfo> _pageImageList = new List<PageImageInfo>();

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public PageImageManager()
        {
        }

        /// <summary>
        /// [OnDispose]リソース解放(マネージリソース)
        /// </summary>
        protected override void OnDisposeManagedResource()
        {
            // Disposing each page deletes its temporary JPEG files before the list is dropped.
            if (_pageImageList != null)
            {
                foreach (var onePageInfo in _pageImageList)
                {
                    onePageInfo.Dispose();
                }
                _pageImageList.Clear();
                _pageImageList = null;
            }

            base.OnDisposeManagedResource();
        }

        /// <summary>
        /// 新規ページ追加処理(ページ数追加処理)
        /// </summary>
        /// <param name="landscapePage">ページの向き(true：横　false：縦)</param>
        public int AddNewPage(bool landscapePage)
        {
            if (_pageImageList == null)
            {
                return -1;
            }

            // The new page's index is the count before adding. For example, with pages 0 to 2
            // present, the new page gets 3.
            int newPageIndex = 0;
            newPageIndex = _pageImageList.Count;

            PageImageInfo page = new PageImageInfo(landscapePage);
            _pageImageList.Add(page);

            return newPageIndex;
        }

        /// <summary>
        /// ページ削除処理
        /// </summary>
        /// <param name="pageIndex">ページ番号</param>
        /// <returns>True：成功　False：失敗</returns>
        public bool DeletePage(int pageIndex)
        {
            if (_pageImageList == null)
            {
                return false;
            }

            bool ret = true;
            try
            {
                // An out-of-range index throws here and is reported as false. Removing a page
                // shifts every later page down by one, so indexes that callers hold for those
                // pages change.
                _pageImageList[pageIndex].Dispose();
                _pageImageList.RemoveAt(pageIndex);
            }
            catch (Exception)
            {
                ret = false;
            }
            return ret;
        }

        /// <summary>
        /// ページ全クリア処理
        /// </summary>
        public void ClearPage()
        {
            if (_pageImageList == null)
            {
                return;
            }

            //画像解放
            foreach (var onePage in _pageImageList)
            {
                // Unlike dispose, ClearPage keeps the list so new pages can be added afterwards.
                onePage.Dispose();
            }

            //ページクリア
            _pageImageList.Clear();
        }

        /// <summary>
        /// BitmapSource追加処理(各継承クラスで実装)
        /// </summary>
        /// <param name="pageIndex">ページ番号</param>
        /// <param name="src">作成ビットマップ画像</param>
        /// <returns>True：成功　False：失敗</returns>
        public virtual bool AddBitmapSource(int pageIndex, BitmapSource src)
        {
            if (_pageImageList == null)
            {
                return false;
            }

            bool ret = true;
            try
            {
                // An out-of-range index, or a failure inside the page, gives false. A null src
                // gives true with nothing added.
                ret = _pageImageList[pageIndex].AddBitmapSource(src);
            }
            catch (Exception)
            {
                ret = false;
            }
            return ret;
        }

        /// <summary>
        /// スクリーンキャプチャ処理
        /// </summary>
        /// <returns>ビットマップ</returns>
        public static BitmapSource GetScreenCapture()
        {
            // Stays null when anything fails, including when the clipboard holds no bitmap after
            // the key press.
            BitmapSource capturedImage = null;
            try
            {
                //※クリップボードにキャプチャ画面を保存
                System.Windows.Forms.SendKeys.SendWait("^{PRTSC}");
                    
                // WPFのディスプレイ左上方向の座標を取得します。 
                int pointX = System.Windows.Forms.Screen.PrimaryScreen.Bounds.X;
                // Starts from the primary screen's origin, then lowers X and Y to the smallest
                // origin of all screens. That point is the top-left corner of the whole desktop
                // that the clipboard image begins at.
                int pointY = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Y;
                // 左上よりより左上方向を使用している場合はそちらを使用します。 
                foreach (System.Windows.Forms.Screen one in System.Windows.Forms.Screen.AllScreens)
                {
                    if (pointX > one.Bounds.X)
                    {
                        pointX = one.Bounds.X;
                    }
                    if (pointY > one.Bounds.Y)
                    {
                        pointY = one.Bounds.Y;
                    }
                }

                //クリップボードから取得した.netBitmapクラスをWPFの画像として返却する(これがスクリーンキャプチャ)
                System.Windows.Forms.IDataObject cbObj = System.Windows.Forms.Clipboard.GetDataObject();
                if (cbObj.GetDataPresent(System.Windows.Forms.DataFormats.Bitmap))
                {
                    if (cbObj.GetData(System.Windows.Forms.DataFormats.Bitmap) != null)
                    {
                        // The crop rectangle offsets the primary screen by the desktop origin. For
                        // example, a screen at X=-1920 to the left of a 1920x1080 primary gives
                        // pointX -1920, so the crop starts at x=1920 and takes 1920x1080.
                        using (var bitmap = (System.Drawing.Bitmap)cbObj.GetData(System.Windows.Forms.DataFormats.Bitmap))
                        using (var newBitmap = bitmap.Clone(new System.Drawing.Rectangle(System.Windows.Forms.Screen.PrimaryScreen.Bounds.X - pointX, System.Windows.Forms.Screen.PrimaryScreen.Bounds.Y - pointY, System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width, System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height), System.Drawing.Imaging.PixelFormat.Format32bppPArgb))
                        using (System.IO.MemoryStream ms = new System.IO.MemoryStream())
                        {
                            //.netBitmapからBitmapSourceへ変換
                            newBitmap.Save(ms, System.Drawing.Imaging.ImageFormat.Bmp);
                            // Rewinds the stream so BitmapImage reads the BMP from its start.
                            ms.Position = 0;

                            var bitmapImage = new BitmapImage();
                            bitmapImage.BeginInit();
                            // OnLoad decodes the whole image during EndInit, so the image stays
                            // valid after the memory stream is disposed at the end of the using
                            // block.
                            bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                            bitmapImage.StreamSource = ms;
                            bitmapImage.EndInit();
                            // Freezing makes the image read-only and usable from threads other
                            // than the one that created it.
                            bitmapImage.Freeze();

                            capturedImage = bitmapImage;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            return capturedImage;
        }
    }
}
