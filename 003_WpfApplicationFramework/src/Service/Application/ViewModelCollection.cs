/*
 * Keeps a lock-guarded list of weak references to view models, so holding them here never keeps
 * them alive. It offers lookup by index or by Name, add, remove and enumeration. Every public
 * member takes the lock on the list and then reads through GetStrongReferenceList, which drops
 * entries whose target has been collected and returns the live ones as a new list, so even reads
 * change the stored list. Any failure inside a member, including the argument checks, is rethrown
 * as ApplicationServiceException carrying the current method.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

using WpfApplicationFramework.View;

namespace WpfApplicationFramework.Service.Application
{
	/// <summary>
	/// 現在のアプリケーションで構築されたViewModel群用コレクションの実装を表します。
	/// </summary>
	public sealed class ViewModelCollection : IEnumerable<IViewModel>
	{
		/// <summary>
		/// Holds weak references only. Entries whose targets were collected stay here until a later
		/// call prunes them. The list also serves as the lock object for every member.
		/// </summary>
		private readonly List<WeakReference> _viewModels = new List<WeakReference>();

		/// <summary>
		/// <see cref="ViewModelCollection"/> クラスの新しいインスタンスを初期化します。
		/// </summary>
		internal ViewModelCollection()
		{
		}

		#region public メソッド

		/// <summary>
		/// コレクションに含まれる要素数を取得します。
		/// </summary>
		public int Count
		{
			get
			{
				lock (this._viewModels)
				{
					try
					{
						// Counts only live view models and prunes collected entries first, so the
						// result can fall between calls without any Remove.
						return this.GetStrongReferenceList().Count;
					}
					catch (Exception ex)
					{
						throw new ApplicationServiceException(ex.Message, MethodInfo.GetCurrentMethod(), ex);
					}
				}
			}
		}

		/// <summary>
		/// 指定した <paramref name="index"/> 引数に該当する要素を取得します。
		/// </summary>
		/// <param name="index">
		/// 取得する要素のインデックス番号。
		/// </param>
		public IViewModel this[int index]
		{
			get
			{
				lock (this._viewModels)
				{
					try
					{
						// The snapshot is in reverse insertion order, so index 0 is the most
						// recently added live view model. With A, B and C added and B collected,
						// [0] is C and [1] is A. An index out of range surfaces as
						// ApplicationServiceException.
						return this.GetStrongReferenceList()[index];
					}
					catch (Exception ex)
					{
						throw new ApplicationServiceException(ex.Message, MethodInfo.GetCurrentMethod(), ex);
					}
				}
			}
		}

		/// <summary>
		/// 指定した <paramref name="name"/> 引数に該当する要素名を取得します。
		/// </summary>
		/// <param name="name">
		/// 取得する要素名。
		/// </param>
		public IViewModel this[string name]
		{
			get
			{
				lock (this._viewModels)
				{
					try
					{
						if (name == null)
						{
							throw new ArgumentNullException("name", "'name' argument is null.");
						}

						// Because the snapshot is newest first, when two live view models share a
						// name, the one added later is returned.
						foreach (var viewModel in this.GetStrongReferenceList())
						{
							if (viewModel.Name == name)
							{
								return viewModel;
							}
						}

						// A missing name throws rather than returning null; TryGet is the form
						// that does not throw.
						throw new ArgumentException(string.Format("Not found ViewModel. >> {0}", name), "name");
					}
					catch (Exception ex)
					{
						throw new ApplicationServiceException(ex.Message, MethodInfo.GetCurrentMethod(), ex);
					}
				}
			}
		}

		/// <summary>
		/// <see cref="IViewModel"/> をコレクションに追加します。
		/// </summary>
		/// <param name="viewModel">
		/// コレクションに追加する <see cref="IViewModel"/>。
		/// </param>
		/// <returns>
		/// <paramref name="viewModel"/> がコレクションに追加された場合は、true。それ以外の場合は、false。
		/// </returns>
		public bool Add(IViewModel viewModel)
		{
			lock (this._viewModels)
			{
				try
				{
					if (viewModel == null)
					{
						throw new ArgumentNullException("viewModel");
					}

					// The duplicate check looks only at live entries and uses their default
					// equality. A second Add of the same instance returns false and stores
					// nothing.
					if (this.GetStrongReferenceList().Contains(viewModel))
					{
						return false;
					}

					this._viewModels.Add(new WeakReference(viewModel));
					return true;
				}
				catch (Exception ex)
				{
					throw new ApplicationServiceException(ex.Message, MethodInfo.GetCurrentMethod(), ex);
				}
			}
		}

		/// <summary>
		/// コレクションを空にします。
		/// </summary>
		public void Clear()
		{
			lock (this._viewModels)
			{
				try
				{
					// Drops all references at once without touching the view models themselves.
					this._viewModels.Clear();
				}
				catch (Exception ex)
				{
					throw new ApplicationServiceException(ex.Message, MethodInfo.GetCurrentMethod(), ex);
				}
			}
		}

		/// <summary>
		/// コレクションに要素が格納されているかどうかを判断します。
		/// </summary>
		/// <param name="viewModel">
		/// コレクションに格納されているかどうか調べたい <see cref="IViewModel"/>。
		/// </param>
		/// <returns>
		/// 指定した <paramref name="viewModel"/> をコレクションが格納していれば true。それ以外は、false。
		/// </returns>
		public bool Contains(IViewModel viewModel)
		{
			lock (this._viewModels)
			{
				try
				{
					if (viewModel == null)
					{
						throw new ArgumentNullException("viewModel");
					}

					return this.GetStrongReferenceList().Contains(viewModel);
				}
				catch (Exception ex)
				{
					throw new ApplicationServiceException(ex.Message, MethodInfo.GetCurrentMethod(), ex);
				}
			}
		}

		/// <summary>
		/// コレクションに要素が格納されているかどうかを判断します。
		/// </summary>
		/// <param name="name">
		/// コレクションに格納されているかどうか調べたいViewModelの名前。
		/// </param>
		/// <returns>
		/// 指定した <paramref name="name"/> をコレクションが格納していれば true。それ以外は、false。
		/// </returns>
		public bool Contains(string name)
		{
			lock (this._viewModels)
			{
				try
				{
					// Unlike the name indexer, this rejects an empty name as well as null, as
					// Remove(string) and TryGet do.
					if (string.IsNullOrEmpty(name))
					{
						throw new ArgumentException("Argument is invalid.", "name");
					}

					foreach (var viewModel in this.GetStrongReferenceList())
					{
						if (viewModel.Name == name)
						{
							return true;
						}
					}

					return false;
				}
				catch (Exception ex)
				{
					throw new ApplicationServiceException(ex.Message, MethodInfo.GetCurrentMethod(), ex);
				}
			}
		}

		/// <summary>
		/// 指定した <paramref name="viewModel"/> をコレクションから削除します。
		/// </summary>
		/// <param name="viewModel">
		/// コレクションから削除したい <see cref="IViewModel"/>。
		/// </param>
		/// <returns>
		/// <paramref name="viewModel"/> がコレクションから削除された場合は、true。それ以外の場合は、false。
		/// この値には、<paramref name="viewModel"/> がコレクションに存在しなかった場合も含まれます。
		/// </returns>
		public bool Remove(IViewModel viewModel)
		{
			lock (this._viewModels)
			{
				try
				{
					if (viewModel == null)
					{
						throw new ArgumentNullException("viewModel");
					}

					bool removed = false;
					// Walks backward so RemoveAt doesn't shift entries still to be visited, and
					// the same pass prunes collected entries. It matches by reference with == on
					// the interface and removes every entry pointing at that instance.
					for (int i = this._viewModels.Count - 1; 0 <= i; i--)
					{
						var item = this._viewModels[i].Target as IViewModel;
						if (item == null)
						{
							this._viewModels.RemoveAt(i);
						}
						else if (item == viewModel)
						{
							this._viewModels.RemoveAt(i);

							removed = true;
						}
					}

					return removed;
				}
				catch (Exception ex)
				{
					throw new ApplicationServiceException(ex.Message, MethodInfo.GetCurrentMethod(), ex);
				}
			}
		}

		/// <summary>
		/// 指定した 名前 に該当する要素を コレクションから削除します。
		/// </summary>
		/// <param name="name">
		/// コレクションから削除したい <see cref="IViewModel"/> の名前。
		/// </param>
		/// <returns>
		/// <paramref name="name"/> がコレクションから削除された場合は、true。それ以外の場合は、false。
		/// この値には、<paramref name="name"/> がコレクションに存在しなかった場合も含まれます。
		/// </returns>
		public bool Remove(string name)
		{
			lock (this._viewModels)
			{
				try
				{
					if (string.IsNullOrEmpty(name))
					{
						throw new ArgumentException("Argument is invalid.", "name");
					}

					bool removed = false;
					// Walking backward, this removes only the first live match it meets, which is
					// the most recently added view model with that name; the !removed check skips
					// later matches. Collected entries are still pruned across the whole list.
					for (int i = this._viewModels.Count - 1; 0 <= i; i--)
					{
						var item = this._viewModels[i].Target as IViewModel;
						if (item == null)
						{
							this._viewModels.RemoveAt(i);
						}
						else if (!removed && item.Name == name)
						{
							this._viewModels.RemoveAt(i);

							removed = true;
						}
					}

					return removed;
				}
				catch (Exception ex)
				{
					throw new ApplicationServiceException(ex.Message, MethodInfo.GetCurrentMethod(), ex);
				}
			}
		}

		/// <summary>
		/// 指定した 名前 に該当する要素を取得します。
		/// </summary>
		/// <param name="name">
		/// 取得する <see cref="IViewModel"/> の名前。
		/// </param>
		/// <param name="viewModel">
		/// このメソッドを抜ける時に、false を返す場合は null。
		/// それ以外の場合は、コレクトに格納されている 名前 が一致した最初の要素が格納されます。
		/// </param>
		/// <returns>
		/// <paramref name="name"/> の要素が見つかった場合は true。それ以外の場合は、false。
		/// </returns>
		public bool TryGet(string name, out IViewModel viewModel)
		{
			lock (this._viewModels)
			{
				try
				{
					if (string.IsNullOrEmpty(name))
					{
						throw new ArgumentException("Argument is invalid.", "name");
					}

					// Set before the search so the out value is null when nothing matches.
					viewModel = null;
					foreach (var item in this.GetStrongReferenceList())
					{
						if (item.Name == name)
						{
							viewModel = item;
							break;
						}
					}

					return viewModel != null;
				}
				catch (Exception ex)
				{
					throw new ApplicationServiceException(ex.Message, MethodInfo.GetCurrentMethod(), ex);
				}
			}
		}

		#endregion

		#region private メソッド

		/// <summary>
		/// Must be called with the lock held, since it removes collected entries from _viewModels
		/// while building the result. It returns a new list, newest first, that callers can keep
		/// using after the lock is released.
		/// </summary>
		private IList<IViewModel> GetStrongReferenceList()
		{
			var list = new List<IViewModel>();

			for (int i = this._viewModels.Count - 1; 0 <= i; i--)
			{
				var item = this._viewModels[i].Target as IViewModel;
				if (item == null)
				{
					this._viewModels.RemoveAt(i);
					continue;
				}

				list.Add(item);
			}

			return list;
		}

		#endregion

		#region IEnumerable メンバー

		/// <see cref="System.Collections.IEnumerable.GetEnumerator"/>
		IEnumerator IEnumerable.GetEnumerator()
		{
			lock (this._viewModels)
			{
				// Forwards to the generic enumerator, which takes the same lock.
				return ((IEnumerable<IViewModel>)this).GetEnumerator();
			}
		}

		#endregion

		#region IEnumerable<IViewModel> メンバー

		/// <see cref="System.Collections.Generic.IEnumerable{T}.GetEnumerator"/>
		IEnumerator<IViewModel> IEnumerable<IViewModel>.GetEnumerator()
		{
			lock (this._viewModels)
			{
				// Enumerates a snapshot taken under the lock, so adds or removes during
				// enumeration don't affect it. The snapshot's strong references keep its view
				// models alive until it is released.
				return this.GetStrongReferenceList().GetEnumerator();
			}
		}
		#endregion
	}
}
