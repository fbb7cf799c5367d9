/*
 * Keeps one shared cache of bitmaps saved as PNG files in the temp directory, keyed by cache path,
 * with each entry recording its original file path. CreateCacheFile writes and registers a file.
 * GetCacheFile looks up a cache path by original path. DeleteCacheFiles removes the files and
 * empties the registry, and the finalizer also calls it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace WhiteBoard.Model.Service
{
    /// <summary>
    /// 画像ファイルキャッシュを管理するSingletonクラス
    /// </summary>
    public class ImageCacheManager
    {

        /// <summary>
        /// インスタンス取得
        /// </summary>
        static public ImageCacheManager Instance 
        {
            get 
            {
                return _instance;
            }
        }
        /// <summary>
        /// インスタンス。
        /// </summary>
        private static readonly ImageCacheManager _instance = new ImageCacheManager();

        /// <summary>
        /// The constructor is private, so the static field holds the only instance.
        /// </summary>
        private ImageCacheManager()
        {
        }

        ~ImageCacheManager()
        {
            this.DeleteCacheFiles();
        }


        /// <summary>
        /// キャッシュファイル削除
        /// </summary>
        public void DeleteCacheFiles()
        {
            if (_cacheFileList != null)
            {
                // A file that fails to delete is skipped, but Clear below still removes its entry,
                // so the manager stops tracking it.
                foreach (var kv in _cacheFileList.Values)
                {
                    try
                    {
                        if (File.Exists(kv.CacheFilePath))
                        {
                            File.Delete(kv.CacheFilePath);
                        }
                    }
                    catch (Exception)
                    {
                        // 削除できないキャッシュファイルは残しておく。
                    }
                }
                _cacheFileList.Clear();
            }
        }

        /// <summary>
        /// キャッシュファイル作成
        /// </summary>
        /// <param name="image">画像データ</param>
        /// <param name="originalFilePath">原画像のファイルパス</param>
        /// <param name="cacheFilePath">キャッシュファイル名取得</param>
        /// <returns>キャッシュファイル作成に成功したか。</returns>
        public bool CreateCacheFile( Bitmap image, string originalFilePath, ref string cacheFilePath ) 
        {
            bool ret = false;

            try
            {
                string dirName = Path.GetTempPath();
                // The temp directory is created if it is missing.
                if (!Directory.Exists(dirName))
                {
                    Directory.CreateDirectory(dirName);
                }

                // Names come from a running counter: WBIMG_CACHE_0.png, then WBIMG_CACHE_1.png,
                // and so on. DeleteCacheFiles does not reset the counter.
                string cachePath = Path.Combine( dirName , string.Format("WBIMG_CACHE_{0}.png", _fileNum++ ) );
                image.Save(cachePath, ImageFormat.Png);
                // The ref argument is set only after the save succeeds. If saving fails, it keeps
                // its old value and the method returns false.
                cacheFilePath = cachePath;

                var data = new ImageCacheInfo();
                data.CacheFilePath = cacheFilePath;
                data.OriginalFilePath = originalFilePath;

                // Add throws on a duplicate cache path, and the catch then makes the method return
                // false after the file is saved and cacheFilePath is set.
                _cacheFileList.Add(data.CacheFilePath, data);

                ret = true;
            }
            catch (Exception)
            {
                // どうせエラーハンドルできないので。
            }


            return ret;
        }

        private uint _fileNum = 0;

        /// <summary>
        /// キャッシュファイル情報。
        /// </summary>
        public class ImageCacheInfo
        {
            public string OriginalFilePath;
            public string CacheFilePath;
        }

        private Dictionary<string, ImageCacheInfo> _cacheFileList = new Dictionary<string, ImageCacheInfo>();

        /// <summary>
        /// 作成済みキャッシュファイルを取得
        /// </summary>
        /// <param name="orgFileName">原画像の画像パス</param>
        /// <returns>キャッシュファイル。見つからなければnull。</returns>
        public string GetCacheFile(string orgFileName)
        {
            try
            {
                // This is a linear scan with a case-insensitive match on the original path, so a
                // stored "c:\a.png" matches "C:\A.PNG". It returns the cache path of the first
                // match found.
                foreach (var kv in _cacheFileList)
                {
                    if (String.Compare(kv.Value.OriginalFilePath, orgFileName, true) == 0)
                    {
                        // 発見。
                        return kv.Key;
                    }
                }
            }
            catch (Exception)
            {
                // どうせエラーハンドルできないので。
            }

            // Null means no entry matched or the scan threw.
            return null;
        }
    }
}
