/*
 * Holds a service's properties keyed by name under a lock on the dictionary, with the same
 * snapshot enumeration and Owner-bound Add overloads as the method collection. It adds a two-level
 * indexer that reaches into a property whose value is itself a ServicePropertyCollection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace WpfApplicationFramework.Service
{
	/// <summary>
	/// サービスのプロパティのコレクションクラスです。
	/// このクラスはスレッドセーフです。
	/// </summary>
	public sealed class ServicePropertyCollection : IEnumerable<ServiceProperty>
	{
		readonly Dictionary<string, ServiceProperty> _props = new Dictionary<string, ServiceProperty>();

		#region コンストラクタ

		internal ServicePropertyCollection(IService owner)
		{
			this.Owner = owner;
		}

		#endregion

		#region プロパティ

		/// <summary>
		/// サービスを取得します。
		/// </summary>
		public IService Owner { get; private set; }

		/// <summary>
		/// コレクションの項目数を取得します。
		/// </summary>
		public int Count
		{
			get { lock (_props) return _props.Count; }
		}

		/// <summary>
		/// 指定した名前のプロパティを取得します。
		/// キーが存在しない場合は null を返します。
		/// </summary>
		public ServiceProperty this[string name]
		{
			get
			{
				lock (_props)
				{
					ServiceProperty prop;
					_props.TryGetValue(name, out prop);
					return prop;
				}
			}
		}

		/// <summary>
		/// 指定した名前のサブプロパティを取得します。
		/// キーが存在しない場合は null を返します。
		/// </summary>
		public ServiceProperty this[string name, string subName]
		{
			// Looks up name first, then subName inside the nested collection held as that
			// property's Value. For example, this["A", "B"] returns null if "A" is absent, if A's
			// value is not a ServicePropertyCollection, or if that collection has no "B".
			get
			{
				lock (_props)
				{
					ServiceProperty prop = null;
					if (_props.TryGetValue(name, out prop))
					{
						ServicePropertyCollection col = prop.Value as ServicePropertyCollection;
						if (col != null)
							col._props.TryGetValue(subName, out prop);
						else
							prop = null;
					}
					return prop;
				}
			}
		}

		#endregion

		#region 登録、削除

		/// <summary>
		/// Throws ArgumentException through Dictionary.Add when the name is already registered.
		/// </summary>
		internal void Add(ServiceProperty prop)
		{
			lock (_props)
				_props.Add(prop.Name, prop);
		}

		internal void Add(PropertyInfo propInfo)
		{
			// The nested Add takes the same lock again, which Monitor allows on the owning thread.
			lock (_props)
				this.Add(new ServiceProperty(this.Owner, propInfo));
		}

		internal void Add(PropertyInfo propInfo, string name)
		{
			lock (_props)
				this.Add(new ServiceProperty(this.Owner, propInfo, name));
		}

		internal void Clear()
		{
			lock (_props)
				_props.Clear();
		}

		/// <summary>
		/// 指定した名前のプロパティが登録されているかどうかを調べます。
		/// </summary>
		/// <param name="name">検索するプロパティの名前。</param>
		/// <returns>指定した名前のプロパティが登録されているかどうか。</returns>
		public bool Contains(string name)
		{
			lock (_props)
				return _props.ContainsKey(name);
		}

		/// <summary>
		/// Returns false when no property with that name exists.
		/// </summary>
		internal bool Remove(string name)
		{
			lock (_props)
				return _props.Remove(name);
		}

		#endregion

		#region IEnumerable<KeyValuePair<string, ServiceProp>> メンバ

		/// <summary>
		/// 指定した名前のプロパティを取得します。
		/// </summary>
		/// <param name="name">取得するプロパティの名前。</param>
		/// <param name="prop">取得したプロパティ。</param>
		/// <returns>プロパティを取得できたかどうか。</returns>
		public bool TryGet(string name, out ServiceProperty prop)
		{
			lock (_props)
				return _props.TryGetValue(name, out prop);
		}

		#endregion

		#region IEnumerable メンバ

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			lock (_props)
				return ((IEnumerable<ServiceProperty>)this).GetEnumerator();
		}

		IEnumerator<ServiceProperty> IEnumerable<ServiceProperty>.GetEnumerator()
		{
			lock (_props)
			{
				// Copying into a list under the lock lets callers enumerate without holding it and
				// without being affected by later changes.
				List<ServiceProperty> list = new List<ServiceProperty>(_props.Count);
				foreach (KeyValuePair<string, ServiceProperty> p in _props)
					list.Add(p.Value);
				return list.GetEnumerator();
			}
		}

		#endregion
	}
}
