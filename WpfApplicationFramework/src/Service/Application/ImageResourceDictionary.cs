/*
 * Image resources: a key "<Namespace>.a.b" names the file a\b.<ext> under Source (the owner's
 * Source plus "Image"), with ext png, jpg, bmp, gif or ico tried in that order. Loaded images are
 * frozen and kept in Cache.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Media.Imaging;

namespace WpfApplicationFramework.Service.Application
{
    internal class ImageResourceDictionary : ResourceDictionaryBase, IImageResourceDictionary
    {
        static readonly string[] _extensions = { "png", "jpg", "bmp", "gif", "ico" };

        // Made on first use, so that the strings can be read where WPF is missing (the tests under Mono).
        ImageResourceCache _cache;

        public ImageResourceDictionary(ResourceDictionary owner)
            : base(owner, "Image") { }

        public IImageResourceCache Cache
        {
            get { return _cache ?? (_cache = new ImageResourceCache()); }
        }

        protected override int OnGetResourceCount()
        {
            var ex = new NotImplementedException("Not implemented.");
            throw new ApplicationServiceException(
                ex.Message, MethodBase.GetCurrentMethod(), ex);
        }

        protected override object OnGetResource(string key)
        {
            BitmapImage image;
            if (Cache.TryGetImage(key, out image))
            {
                return image;
            }

            // The key less the namespace and its '.', with each further '.' a folder level.
            var basekey = key.Substring(this.Namespace.Length + 1);
            var path = Path.Combine(this.Source, basekey.Replace('.', Path.DirectorySeparatorChar));
            foreach (var ext in _extensions)
            {
                var file = Path.ChangeExtension(path, ext);
                if (File.Exists(file))
                {
                    image = new BitmapImage();
                    image.BeginInit();
                    image.CacheOption = BitmapCacheOption.OnLoad;
                    // Callers decode StreamSource again (System.Drawing.Bitmap), so the bytes stay in it.
                    image.StreamSource = new MemoryStream(File.ReadAllBytes(file));
                    image.EndInit();
                    image.Freeze();
                    _cache.Add(key, image);
                    return image;
                }
            }
            return null;
        }
    }
}
