/*
 * Resolves a type name to a Type by searching the assemblies loaded in the current AppDomain, then
 * a caller-supplied list, and caches each hit by its exact name string. The snapshot of loaded
 * assemblies is kept between calls and re-read only after a miss.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace WpfApplicationFramework.Helper
{
	public class TypeGenerator
	{
		private Assembly[] _assemblies = null;
		private List<Assembly> _assemblies2 = null;
		private Dictionary<string, Type> _typeDict = null;

		public TypeGenerator()
		{
			_assemblies2 = new List<Assembly>();
			_typeDict = new Dictionary<string, Type>();
		}

		public IList<Assembly> AdditionalAssemblies
		{
			get { return _assemblies2; }
		}

		public Type GetType(string typeName)
		{
			Type T;

			if (_typeDict.TryGetValue(typeName, out T))
			{
				return T;
			}

			// Two passes: if the kept snapshot misses, it is dropped, so the second pass reads the
			// AppDomain again and sees assemblies loaded since the last read.
			for (var i = 0; i < 2; ++i)
			{
				if (_assemblies == null)
				{
					_assemblies = AppDomain.CurrentDomain.GetAssemblies();
				}

				foreach (var a in _assemblies)
				{
					// throwOnError false and ignoreCase true, so a miss gives null rather than an
					// exception, and the match ignores letter case even though the cache key does
					// not.
					T = a.GetType(typeName, false, true);
					if (T != null)
					{
						break;
					}
				}

				// AppDomain.CurrentDomain.GetAssemblies()以外から取得できない場合、
				// AppDomain.CurrentDomain.GetAssemblies()であたらしいアセンブリを読み込んでないかをチェック
				if (T == null)
				{
					_assemblies = null;
				}
			}

			// AppDomain.CurrentDomain.GetAssemblies()以外からの検索
			// (Visual Studioデザイナからの確実なTypeの取得を狙うやり方)
			if (T == null) 
			{
				// Reached only when both AppDomain passes miss.
				foreach (var a in _assemblies2)
				{
					T = a.GetType(typeName, false, true);
					if (T != null)
					{
						break;
					}
				}
			}

			if (T != null)
			{
				// Only hits are cached, so a name that is never found repeats the full search on
				// every call.
				_typeDict.Add(typeName, T);
			}

			return T;
		}
	}
}
