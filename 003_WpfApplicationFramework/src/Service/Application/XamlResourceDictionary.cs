using System;
using System.Windows.Markup;
using System.Windows;
using System.IO;
using System.Reflection;
namespace WpfApplicationFramework.Service.Application
{
	/// <summary>
	/// A Resource Dictionary that wraps XAML
	/// </summary>
	/// <seealso cref="ResourceDictionaryBase"/>
    internal class XamlResourceDictionary : ResourceDictionaryBase
    {
		/// <summary>
		/// Initializes a new instance of the <see cref="XamlResourceDictionary"/> class.
		/// </summary>
		/// <param name="owner">The owner.</param>
		public XamlResourceDictionary(ResourceDictionary owner)
            : base(owner, "Xaml")
        {
        }

		/// <summary>
		/// Gets the resource count.
		/// </summary>
		/// <returns></returns>
		/// <exception cref="WpfApplicationFramework.ApplicationServiceException"></exception>
        protected override int OnGetResourceCount()
        {
            var e = new NotImplementedException("Not implemented.");
            throw new ApplicationServiceException(e.Message, MethodBase.GetCurrentMethod(), e);
        }

		/// <summary>
		/// Called when resource is retrieved.
		/// </summary>
		/// <param name="key">The key.</param>
		/// <returns></returns>
        protected override object OnGetResource(string key)
        {
            var sourceName = key.Substring(this.Namespace.Length + 1).Replace('.', '\\');
            sourceName = Path.Combine(this.Source, sourceName);
            sourceName = Path.ChangeExtension(sourceName, "xaml");

            // load the xaml file directly.
            object xamlObject;
            if (File.Exists(sourceName))
            {
                using (FileStream fs = new FileStream(sourceName, FileMode.Open, FileAccess.Read))
                {
                    xamlObject = XamlReader.Load(fs);
                }
            }
            else
            {
                return null;
            }

            return xamlObject;
        }
    }
}
