/*
 * Loads a resource by turning its dotted key into a .xaml file path under Source and parsing that
 * file with XamlReader. Counting resources is not supported and always throws.
 */
using System;
using System.Windows;
using System.Windows.Markup;
using System.IO;
using System.Reflection;

namespace WpfApplicationFramework.Service.Application
{
    internal class XamlResourceDictionary : ResourceDictionaryBase
    {
        public XamlResourceDictionary(ResourceDictionary owner)
            : base(owner, "Xaml") { }

        protected override int OnGetResourceCount()
        {
            var ex = new NotImplementedException("Not implemented.");
            throw new ApplicationServiceException(
                ex.Message, MethodBase.GetCurrentMethod(), ex);
        }

        /// <summary>
        /// Example: with Namespace "App.Res", the key "App.Res.Views.Main" becomes "Views\Main" and
        /// then Source\Views\Main.xaml. A key shorter than the namespace plus its dot makes
        /// Substring throw.
        /// </summary>
        protected override object OnGetResource(string key)
        {
            // 名前空間を取り除く
            var basekey = key.Substring(this.Namespace.Length + 1); // +1は'.'
            // '.'を'\\'に変更
            var str = basekey.Replace('.', '\\');
            // ファイルパスに変更
            str = Path.Combine(this.Source, str);
            str = Path.ChangeExtension(str, "xaml");

            object obj;

            if (File.Exists(str))
            {
                using (var stream = new FileStream(str, FileMode.Open, FileAccess.Read))
                {
                    obj = XamlReader.Load(stream);
                }
            }
            else
            {
                // A missing file yields null instead of an exception.
                return null;
            }
            return obj;
        }
    }
}
