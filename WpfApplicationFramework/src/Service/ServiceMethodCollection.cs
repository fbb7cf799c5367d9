/*
 * Holds a service's methods keyed by name, and every read and write of the dictionary takes a lock
 * on that dictionary. The internal Add overloads wrap a MethodInfo in a ServiceMethod tied to
 * Owner. Enumeration hands out a snapshot list, so callers can iterate while others add or remove.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace WpfApplicationFramework.Service
{
	/// <summary>
	/// サービスのメソッドのコレクションクラスです。
	/// このクラスはスレッドセーフです。
	/// </summary>
	public sealed class ServiceMethodCollection : IEnumerable<ServiceMethod>
	{
		/// <summary>
		/// Keys are method names, and the dictionary also serves as the lock object for every
		/// member.
		/// </summary>
		readonly Dictionary<string, ServiceMethod> _methods = new Dictionary<string, ServiceMethod>();

		#region コンストラクタ

		internal ServiceMethodCollection(IService owner)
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
			get { lock (_methods) return _methods.Count; }
		}

		/// <summary>
		/// 指定した名前のメソッドを取得します。
		/// キーが存在しない場合は null を返します。
		/// </summary>
		public ServiceMethod this[string name]
		{
			// A missing name yields null because TryGetValue sets the out value to its default.
			get
			{
				lock (_methods)
				{
					ServiceMethod prop;
					_methods.TryGetValue(name, out prop);
					return prop;
				}
			}
		}

		#endregion

		#region 登録、削除

		/// <summary>
		/// Dictionary.Add throws ArgumentException when a method with the same Name is already
		/// registered, so names must be unique.
		/// </summary>
		internal void Add(ServiceMethod method)
		{
			lock (_methods)
				_methods.Add(method.Name, method);
		}

		/// <summary>
		/// Re-entering the lock inside the nested Add is allowed because Monitor locks are
		/// reentrant on the same thread.
		/// </summary>
		internal void Add(MethodInfo methodInfo)
		{
			lock (_methods)
				this.Add(new ServiceMethod(this.Owner, methodInfo));
		}

		internal void Add(MethodInfo methodInfo, string name)
		{
			lock (_methods)
				this.Add(new ServiceMethod(this.Owner, methodInfo, name));
		}

		internal void Clear()
		{
			lock (_methods)
				_methods.Clear();
		}

		/// <summary>
		/// 指定した名前のメソッドが登録されているかどうかを調べます。
		/// </summary>
		/// <param name="name">検索するメソッドの名前。</param>
		/// <returns>指定した名前のメソッドが登録されているかどうか。</returns>
		public bool Contains(string name)
		{
			lock (_methods)
				return _methods.ContainsKey(name);
		}

		internal bool Remove(string name)
		{
			lock (_methods)
				return _methods.Remove(name);
		}

		#endregion

		#region IEnumerable<KeyValuePair<string, ServiceMethod>> メンバ

		/// <summary>
		/// 指定した名前のメソッドを取得します。
		/// </summary>
		/// <param name="name">取得するメソッドの名前。</param>
		/// <param name="prop">取得したメソッド。</param>
		/// <returns>メソッドを取得できたかどうか。</returns>
		public bool TryGet(string name, out ServiceMethod prop)
		{
			lock (_methods)
				return _methods.TryGetValue(name, out prop);
		}

		#endregion

		#region IEnumerable メンバ

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			lock (_methods)
				return ((IEnumerable<ServiceMethod>)this).GetEnumerator();
		}

		IEnumerator<ServiceMethod> IEnumerable<ServiceMethod>.GetEnumerator()
		{
			lock (_methods)
			{
				// The values are copied while the lock is held, so later Add or Remove calls do
				// not affect an enumeration already in progress.
				List<ServiceMethod> list = new List<ServiceMethod>(_methods.Count);
				foreach (KeyValuePair<string, ServiceMethod> p in _methods)
					list.Add(p.Value);
				return list.GetEnumerator();
			}
		}

		#endregion
	}
}
