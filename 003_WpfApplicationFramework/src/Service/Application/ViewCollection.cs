/*
 * Keeps the set of open views through weak references, so being listed never keeps a view alive
 * and views that were garbage-collected drop out on their own. Every public read takes a lock on
 * the list and builds a fresh strong-reference snapshot with GetStrongReferenceList, which also
 * prunes dead entries. Add, Remove and Clear are internal, so only this assembly changes
 * membership. Because each call takes its own snapshot, a view can vanish between reading Count
 * and using the indexer.
 */
namespace WpfApplicationFramework.Service.Application
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using WpfApplicationFramework.View;

    /// <summary>
    /// Represents the view collection.
    /// </summary>
    /// <CreateDate>2009/08/01</CreateDate>
    public sealed class ViewCollection : IEnumerable<IView>
    {
        /// <summary>
        /// Every access must hold the lock on this list, because even reads remove dead entries
        /// from it.
        /// </summary>
        private readonly List<WeakReference> _views = new List<WeakReference>();

        /// <summary>
        /// Initializes a new instance of the <see cref="ViewCollection"/> class.
        /// </summary>
        /// <CreateDate>2009/08/01</CreateDate>
        internal ViewCollection()
        {
        }

        public int Count
        {
            get
            {
                lock (_views)
                {
                    return GetStrongReferenceList().Count;
                }
            }
        }

        public IView this[int index]
        {
            get
            {
                lock (_views)
                {
                    // The index refers to the snapshot, which is in reverse insertion order
                    // because GetStrongReferenceList walks backwards; adding A then B gives [B,
                    // A], so this[0] is B.
                    return GetStrongReferenceList()[index];
                }
            }
        }

        internal bool Add(IView view)
        {
            lock (_views)
            {
                var views = GetStrongReferenceList();
                // Duplicate registrations are rejected, and Add reports false for them instead of
                // adding a second weak reference.
                if (views.Contains(view))
                    return false;

                _views.Add(new WeakReference(view));
                return true;
            }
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
            lock (_views)
            {
                return GetStrongReferenceList().Contains(view);
            }
        }

        internal bool Remove(IView view)
        {
            lock (_views)
            {
                var result = false;
                // Walks backwards so that RemoveAt does not shift entries not yet visited, and
                // drops collected entries on the way.
                for (var i = _views.Count - 1; i >= 0; i--)
                {
                    var v = _views[i].Target as IView;
                    if (v == null)
                    {
                        _views.RemoveAt(i);
                        continue;
                    }

                    // Both operands are interface-typed, so == compares references: only the very
                    // same instance is removed.
                    if (v == view)
                    {
                        _views.RemoveAt(i);
                        result = true;
                    }
                }
                return result;
            }
        }

        public bool TryGet(string name, out IView view)
        {
            lock (_views)
            {
                try
                {
                    // The ArgumentException is caught below and rethrown as
                    // ApplicationServiceException, so callers see that type for a null or empty
                    // name.
                    if (string.IsNullOrEmpty(name))
                        throw new ArgumentException("Argument is invalid.", "name");

                    view = null;

                    foreach (var v in GetStrongReferenceList())
                    {
                        // Case-sensitive ordinal comparison; the first match in the snapshot,
                        // which is the most recently added view, wins.
                        if (v.ViewName == name)
                        {
                            view = v;
                            break;
                        }
                    }
                    return (view != null);
                }
                catch (Exception ex)
                {
                    throw new ApplicationServiceException(ex.Message, MethodBase.GetCurrentMethod(), ex);
                }
            }
        }

        /// <summary>
        /// Callers must already hold the lock on _views, because this method removes dead entries
        /// while building a new list the caller may keep.
        /// </summary>
        private IList<IView> GetStrongReferenceList()
        {
            var views = new List<IView>();
            for (var i = _views.Count - 1; i >= 0; i--)
            {
                var v = _views[i].Target as IView;
                if (v == null)
                {
                    _views.RemoveAt(i);
                    continue;
                }
                views.Add(v);
            }
            return views;
        }

        #region IEnumerable

        IEnumerator IEnumerable.GetEnumerator()
        {
            lock (_views)
                return (this as IEnumerable<IView>).GetEnumerator();
        }

        /// <summary>
        /// The lock covers only building the snapshot; enumeration runs on an independent list
        /// after the lock is released, so later changes do not affect it.
        /// </summary>
        IEnumerator<IView> IEnumerable<IView>.GetEnumerator()
        {
            lock (_views)
                return GetStrongReferenceList().GetEnumerator();
        }

        #endregion
    }
}
