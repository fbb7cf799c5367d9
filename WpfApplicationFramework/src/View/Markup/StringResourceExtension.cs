/*
 * XAML markup extension that gives the string resource {res:StringResource Key}: the application
 * service's resource dictionary entry Namespace + "." + Key. DefaultValue stands in for a string
 * that is not found, and for every string while IsIgnoreValue is set.
 */
using System;
using System.Windows.Markup;
using WpfApplicationFramework.Service.Application;

namespace WpfApplicationFramework.View.Markup
{
    [MarkupExtensionReturnType(typeof(string))]
    public class StringResourceExtension : MarkupExtension
    {
        public StringResourceExtension()
        {
        }

        public StringResourceExtension(string key)
        {
            Key = key;
        }

        /// <summary>The key under Namespace.</summary>
        [ConstructorArgument("key")]
        public string Key { get; set; }

        /// <summary>The namespace of the string keys (the string dictionary's Namespace).</summary>
        public static string Namespace { get; set; }

        /// <summary>The text given for a string that is not found.</summary>
        public static string DefaultValue { get; set; }

        /// <summary>When set, every string is given as DefaultValue.</summary>
        public static bool IsIgnoreValue { get; set; }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            if (IsIgnoreValue)
            {
                return DefaultValue;
            }
            return ResourceDictionaryHelper.GetResource<string>(ResourceKey.Combine(Namespace, Key)) ?? DefaultValue;
        }
    }

    /// <summary>
    /// Joins a namespace and a key into a resource dictionary key.
    /// </summary>
    static class ResourceKey
    {
        public static string Combine(string ns, string key)
        {
            return string.IsNullOrEmpty(ns) ? key : ns + "." + key;
        }
    }
}
