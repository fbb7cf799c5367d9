/*
 * Combines string, image and XAML resource dictionaries, and routes each key to the first one
 * whose Namespace is a prefix of that key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Resources;
using System.Windows;

namespace WpfApplicationFramework.Service.Application
{
	class ResourceDictionary : ResourceDictionaryBase
	{
		private List<IResourceDictionary> _dictionaries = new List<IResourceDictionary>();

		public ResourceDictionary()
		{
			_dictionaries.Add(new StringResourceDictionary(this));
			_dictionaries.Add(new ImageResourceDictionary(this));
			_dictionaries.Add(new XamlResourceDictionary(this));
		}

		/// <summary>
		/// Counts the inner dictionaries, not the individual resources.
		/// </summary>
		protected override int OnGetResourceCount()
		{
			return _dictionaries.Count;
		}

		protected override object OnGetResource(string key)
		{
			object o = null;

			foreach (var d in _dictionaries)
			{
				// Order matters: the string, image and XAML dictionaries are checked in that
				// order, and a key that matches no prefix returns null.
				if (key.StartsWith(d.Namespace))
				{
					o = d.GetResource(key);
					break;
				}
			}

			return o;
		}

		protected override IResourceDictionary[] OnGetInnerDictionaries()
		{
			return _dictionaries.ToArray();
		}
	}
}
