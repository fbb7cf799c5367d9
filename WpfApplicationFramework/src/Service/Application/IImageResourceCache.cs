/*
 * A bounded cache of loaded images keyed by resource key; past MaxCount the oldest goes first.
 */
using System.Windows.Media.Imaging;

namespace WpfApplicationFramework.Service.Application
{
    public interface IImageResourceCache
    {
        int Count { get; }

        int MaxCount { get; set; }

        BitmapImage this[string key] { get; }

        bool Contains(string key);

        bool TryGetImage(string key, out BitmapImage image);

        bool Add(string key, BitmapImage image);

        void Clear();
    }
}
