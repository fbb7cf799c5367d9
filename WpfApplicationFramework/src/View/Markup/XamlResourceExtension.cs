/*
 * XAML markup extension that gives the XAML resource {res:XamlResource Key}: the object loaded
 * from the application service's resource dictionary entry Namespace + "." + Key (null when it is
 * not found).
 */
using System;
using System.Windows.Markup;
using WpfApplicationFramework.Service.Application;

namespace WpfApplicationFramework.View.Markup
{
    [MarkupExtensionReturnType(typeof(object))]
    public class XamlResourceExtension : MarkupExtension
    {
        public XamlResourceExtension()
        {
        }

        public XamlResourceExtension(string key)
        {
            Key = key;
        }

        /// <summary>The key under Namespace.</summary>
        [ConstructorArgument("key")]
        public string Key { get; set; }

        /// <summary>The namespace of the XAML keys (the XAML dictionary's Namespace).</summary>
        public static string Namespace { get; set; }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return ResourceDictionaryHelper.GetResource<object>(ResourceKey.Combine(Namespace, Key));
        }
    }
}
