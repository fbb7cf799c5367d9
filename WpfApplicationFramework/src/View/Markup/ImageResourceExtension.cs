/*
 * XAML markup extension that gives the image resource {res:ImageResource Key}: the application
 * service's resource dictionary entry Namespace + "." + Key (null when it is not found).
 */
using System;
using System.Windows.Markup;
using System.Windows.Media.Imaging;
using WpfApplicationFramework.Service.Application;

namespace WpfApplicationFramework.View.Markup
{
    [MarkupExtensionReturnType(typeof(BitmapImage))]
    public class ImageResourceExtension : MarkupExtension
    {
        public ImageResourceExtension()
        {
        }

        public ImageResourceExtension(string key)
        {
            Key = key;
        }

        /// <summary>The key under Namespace.</summary>
        [ConstructorArgument("key")]
        public string Key { get; set; }

        /// <summary>The namespace of the image keys (the image dictionary's Namespace).</summary>
        public static string Namespace { get; set; }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return ResourceDictionaryHelper.GetResource<BitmapImage>(ResourceKey.Combine(Namespace, Key));
        }
    }
}
