/*
 * Caches BitmapImage objects by string key and keeps at most MaxCount of them. When room is
 * needed, it evicts the entry that was added first. The queue records the order in which keys were
 * added, and the dictionary holds the images. Every member takes both locks in the same order,
 * _cache then _queue, so the two collections stay in step.
 */
using System.Collections.Generic;
using System.Windows.Media.Imaging;

namespace WpfApplicationFramework.Service.Application
{
    /// <summary>
    /// 画像のキャッシュを持つオブジェクトです。
    /// </summary>
    internal class ImageResourceCache : IImageResourceCache
    {
        #region 欄

        /// <summary>
        /// Starts at zero, so Add refuses every image until MaxCount is set to a positive value.
        /// </summary>
        private int _maxCachCount;
        private Dictionary<string, BitmapImage> _cache = new Dictionary<string, BitmapImage>();
        private Queue<string> _queue = new Queue<string>();

        #endregion

        #region IResourceCache メンバ

        /// <summary>
        /// 現在のキャッシュの登録数を取得します。
        /// </summary>
        public int Count
        {
            get
            {
                lock (_cache)
                lock (_queue)
                {
                    return _cache.Count;
                }
            }
        }

        /// <summary>
        /// キャッシュ可能な最大数を取得または設定します。
        /// </summary>
        public int MaxCount
        {
            get
            {
                lock (_cache)
                lock (_queue)
                {
                    return _maxCachCount;
                }
            }
            set
            {
                lock (_cache)
                lock (_queue)
                {
                    // Negative values are clamped to zero.
                    _maxCachCount = System.Math.Max(value, 0);
                    // For example, with 10 cached images and MaxCount set to 6, count is 4 and the
                    // four oldest keys are dequeued and removed. Raising the limit removes
                    // nothing.
                    var count = System.Math.Max(_cache.Count - _maxCachCount, 0);
                    for (int i = 0; i < count; i++)
                    {
                        _cache.Remove(_queue.Dequeue());
                    }
                }
            }
        }

        /// <summary>
        /// 指定されたキーの画像を取得します。
        /// </summary>
        /// <param name="key">画像を取得するキーです。</param>
        /// <returns>指定されたキーに該当する画像です。</returns>
        /// <exception cref="System.ArgumentNullException"><paramref name="key" /> の値が null です。</exception>
        /// <exception cref="System.Collections.Generic.KeyNotFoundException">
        /// キーが見つかりません。
        /// </exception>
        public BitmapImage this[string key]
        {
            // The dictionary indexer throws KeyNotFoundException for a missing key, as documented
            // above.
            get { lock (_cache) lock (_queue) return _cache[key]; }
        }

        /// <summary>
        /// 指定されたキーが含まれているかどうかを判断します。
        /// </summary>
        /// <param name="key">探すキーです。</param>
        /// <returns>キーが見つかった場合は true、それ以外の場合は false。</returns>
        public bool Contains(string key)
        {
            lock (_cache) lock (_queue) return _cache.ContainsKey(key);
        }

        /// <summary>
        /// 指定されたキーの値を取得します。
        /// </summary>
        /// <param name="key">探すキーです。</param>
        /// <param name="image">
        /// 返される画像です。このメソッドでは、初期化されていない場合はパラメータを渡します。
        /// </param>
        /// <returns>キーが見つかった場合は、true。それ以外の場合は false。.</returns>
        public bool TryGetImage(string key, out BitmapImage image)
        {
            lock (_cache) lock (_queue) return _cache.TryGetValue(key, out image);
        }

        /// <summary>
        /// 指定されたキーと値を追加します。
        /// </summary>
        /// <param name="key">追加する要素のキーです。</param>
        /// <param name="image">追加する要素の値です。</param>
        /// <returns>追加に成功したら true、それ以外の場合は false。</returns>
        /// <exception cref="System.ArgumentNullException"><paramref name="key" /> の値が null です。</exception>
        public bool Add(string key, BitmapImage image)
        {
            lock (_cache)
            lock (_queue)
            {
                // A limit of zero turns caching off.
                if (_maxCachCount == 0) { return false; }
                // A duplicate key is refused, and its place in the eviction order is not
                // refreshed.
                if (_cache.ContainsKey(key)) { return false; }

                // For example, with MaxCount 3 and three keys queued, 4 > 3, so the oldest image
                // is removed first. One eviction is enough, because the MaxCount setter already
                // trims the queue to the limit.
                if (_queue.Count + 1 > _maxCachCount)
                {
                    _cache.Remove(_queue.Dequeue());
                }

                _queue.Enqueue(key);
                _cache.Add(key, image);
                return true;
            }
        }

        /// <summary>
        /// このオブジェクトからすべてのキーと値を削除します。
        /// </summary>
        public void Clear()
        {
            lock (_cache)
            lock (_queue)
            {
                _cache.Clear();
                _queue.Clear();
            }
        }

        #endregion
    }
}
