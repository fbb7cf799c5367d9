/*
 * Registers views through weak references, so the registry never keeps a view alive. Every read
 * rebuilds a list of live views with GetStrongReferenceList, which also drops entries whose
 * targets were collected. All of this runs under a lock on _views. Add, Remove and Clear are
 * internal, so only framework code changes the set; other code reads it or finds a view by name
 * through TryGet.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using System.Reflection;
using WpfApplicationFramework.View;
using WpfApplicationFramework.Service;

namespace WpfApplicationFramework.Service.Application
{
	public sealed class ViewCollection : IEnumerable<IView>
	{
		private readonly List<WeakReference> _views = new List<WeakReference>();

		internal ViewCollection() { }

		public int Count
		{
			get
			{
				int count;
				lock (_views)
				{
					count = GetStrongReferenceList().Count;
				}
				return count;
			}
		}

		public IView this[int index]
		{
			get
			{
				IView view;
				lock (_views)
				{
					// Indexes the live list, which is newest first, so index 0 is the most
					// recently added view still alive.
					view = GetStrongReferenceList()[index];
				}
				return view;
			}
		}

		/// <summary>
		/// Returns false and stores nothing when the view is already present; otherwise it adds a
		/// new weak reference and returns true.
		/// </summary>
		internal bool Add(IView view)
		{
			bool ret;

			lock (_views)
			{
				var views = this.GetStrongReferenceList();
				if (views.Contains(view))
				{
					ret = false;
				}
				else
				{
					_views.Add(new WeakReference(view));
					ret = true;
				}
			}

			return ret;
		}

		internal void Clear()
		{
			lock (_views)
			{
				_views.Clear();
			}
		}

		public bool Contains(IView view)
		{
			bool ret;

			lock (_views)
			{
				ret = GetStrongReferenceList().Contains(view);
			}

			return ret;
		}

		internal bool Remove(IView view)
		{
			bool ret;

			lock (_views)
			{
				ret = false;
				// Walks backward so that RemoveAt does not shift entries not yet visited. It
				// removes every match and any dead reference it passes.
				for (var i = _views.Count - 1; i >= 0; --i)
				{
					IView v = _views[i].Target as IView;
					if (v == null)
					{
						// WeakReferenceのターゲットはすでに回収されてしまっている(WeakReferenceのターゲットはすでにnull)
						_views.RemoveAt(i);
					}
					else
					{
						if (v == view)
						{
							_views.RemoveAt(i);
							ret = true;
						}
					}
				}
			}

			return ret;
		}

		/// <summary>
		/// 指定された名前のIViewプロパティを取得を試みます。
		/// </summary>
		/// <param name="name">View名</param>
		/// <param name="view">取得できた場合のView</param>
		/// <returns>取得できた場合、true</returns>
		/// <exception cref="ApplicationServiceException">nameがnull又は空白です</exception>
		public bool TryGet(string name, out IView view)
		{
			bool ret;

			lock (_views)
			{
				try
				{
					if (string.IsNullOrEmpty(name))
					{
						// This exception is caught below and rewrapped, so callers see an
						// ApplicationServiceException, also for a null name.
						throw new ArgumentException("Argument is invalid.", "name");
					}

					view = null;
					foreach (var v in GetStrongReferenceList())
					{
						// The first live view whose ViewName equals name wins, and the search runs
						// newest first.
						if (v.ViewName == name)
						{
							view = v;
							break;
						}
					}
					ret = view != null;
				}
				catch (Exception e)
				{
					throw new ApplicationServiceException(e.Message, MethodBase.GetCurrentMethod(), e);
				}
			}

			return ret;
		}

		/// <summary>
		/// The caller must hold the lock, because this prunes _views. Live views come back in
		/// reverse order of addition: adding A, B and C gives C, B, A.
		/// </summary>
		private IList<IView> GetStrongReferenceList()
		{
			var l = new List<IView>();
			for (var i = _views.Count - 1; i >= 0; --i)
			{
				IView v = _views[i].Target as IView;
				if (v == null)
				{
					// WeakReferenceのターゲットはすでに回収されてしまっている(WeakReferenceのターゲットはすでにnull)
					_views.RemoveAt(i);
				}
				else
				{
					l.Add(v);
				}
			}
			return l;
		}

		#region IEnumerable<IView>

		IEnumerator IEnumerable.GetEnumerator()
		{
			IEnumerator enumerator;
			lock (_views)
			{
				enumerator = ((IEnumerable<IView>)this).GetEnumerator();
			}
			return enumerator;
		}

		IEnumerator<IView> IEnumerable<IView>.GetEnumerator()
		{
			IEnumerator<IView> enumerator;
			lock (_views)
			{
				// Enumerates a snapshot, so changes to the collection made during a foreach do not
				// disturb it.
				enumerator = GetStrongReferenceList().GetEnumerator();
			}
			return enumerator;
		}

		#endregion
	}
}
