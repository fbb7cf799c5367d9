/*
 * Keeps an observable list of drawing-object view models in step with the model's
 * IList<IDrawingObject>. Every insert, remove, move, replace and clear on the view-model side is
 * repeated at the same index in the model list. A _deferNotification flag lets AddRange,
 * RemoveRange and Sort apply many changes silently and then raise one summary set of
 * notifications. GetSelectedCount counts the selected items, filtered by pen owner and object
 * type.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq.Expressions;
using WhiteBoard.Model.DrawingObject;
using WhiteBoard.Model.Service.Input;
using WpfApplicationFramework;
using WpfApplicationFramework.View;

namespace WhiteBoard.View.DrawingObject
{
    /// <summary>
    /// The two lists are matched only by position, so they must hold the same objects in the same
    /// order; the constructor sets this up, and every override keeps it.
    /// </summary>
    internal class DrawingObjectViewModelCollection : ObservableCollection<DrawingObjectViewModel>
    {
        #region Private member

        private ViewModelBase _owner;
        /// <summary>
        /// This is the model list mirrored by index. It stays null until the constructor has
        /// finished filling the collection.
        /// </summary>
        private IList<IDrawingObject> _objects;
        /// <summary>
        /// While this is true, OnCollectionChanged and OnPropertyChanged both drop their events.
        /// </summary>
        private bool _deferNotification = false;

        #endregion

        #region ctor

        public DrawingObjectViewModelCollection(ViewModelBase owner, IList<IDrawingObject> objects)
        {
            _owner = owner;
            // Items are added before _objects is assigned, so InsertItem skips the model list
            // here; otherwise each object would be inserted a second time into the list it came
            // from.
            foreach (IDrawingObject obj in objects)
            {
                var viewModel = DrawingObjectViewModel.CreateDrawingObjectViewModel(obj);
                // The cast gives null when the owner is not a group view model, so top-level
                // objects get no OwnerGroup.
                viewModel.OwnerGroup = _owner as DrawingObjectGroupViewModel;
                this.Add(viewModel);
            }
            _objects = objects;
        }

        #endregion

        #region ObservableCollectioinのオーバーライド

        protected override void ClearItems()
        {
            base.ClearItems();
            if (null != _objects)
            {
                _objects.Clear();
            }
        }

        protected override void InsertItem(int index, DrawingObjectViewModel item)
        {
            base.InsertItem(index, item);
            // The index may equal Count, to append. If the model list is out of range for this
            // index, the view model is still added but the model list is left unchanged.
            if (null != _objects &&
                0 <= index && index <= _objects.Count)
            {
                _objects.Insert(index, item.DrawingObject);
            }
        }

        protected override void RemoveItem(int index)
        {
            base.RemoveItem(index);
            // The view model is always removed; the model entry at the same index is removed only
            // if it exists.
            if (null != _objects &&
                0 <= index && index < _objects.Count)
            {
                _objects.RemoveAt(index);
            }
        }

        protected override void MoveItem(int oldIndex, int newIndex)
        {
            base.MoveItem(oldIndex, newIndex);
            if (null != _objects &&
                oldIndex != newIndex &&
                0 <= oldIndex && oldIndex < _objects.Count &&
                0 <= newIndex && newIndex <= _objects.Count)
            {
                // The model entry is taken out and reinserted to match what the base class did to
                // the view models: moving 0 to 2 in [a,b,c] gives [b,c,a].
                IDrawingObject tmp = _objects[oldIndex];
                _objects.RemoveAt(oldIndex);
                _objects.Insert(newIndex, tmp);
            }
        }

        protected override void SetItem(int index, DrawingObjectViewModel item)
        {
            base.SetItem(index, item);
            if (null != _objects &&
                0 <= index && index < _objects.Count)
            {
                // Sort writes through the indexer and reaches this method, which is how the model
                // list follows the new order.
                _objects[index] = item.DrawingObject;
            }
        }

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            // Suppressed events are not queued, so any code that sets the flag must raise its own
            // notifications afterwards.
            if (false == _deferNotification)
            {
                try
                {
                    base.OnCollectionChanged(e);
                }
                catch (Exception)
                {
                    throw;
                }
            }
        }

        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            if (false == _deferNotification)
            {
                base.OnPropertyChanged(e);
            }
        }

        #endregion

        #region 追加メソッド

        public void AddRange(IEnumerable collection)
        {
            this.AddRange(collection, false);
        }

        public void AddRange(IEnumerable collection, bool reset)
        {
            // This throws if a CollectionChanged handler tries to change the collection while more
            // than one handler is listening, as ObservableCollection does.
            CheckReentrancy();

            if (null == collection || null == this.Items)
            {
                return;
            }

            List<DrawingObjectViewModel> list = new List<DrawingObjectViewModel>();
            _deferNotification = true;
            // Every element must be a DrawingObjectViewModel, because the foreach cast throws
            // otherwise. Each Add still goes through InsertItem, so the model list is updated item
            // by item.
            foreach (DrawingObjectViewModel c in collection)
            {
                this.Add(c);
                list.Add(c);
            }
            _deferNotification = false;

            // An empty input raises nothing.
            if (0 < list.Count)
            {
                OnPropertyChanged(new PropertyChangedEventArgs(PropertySupport.ExtractPropertyName(() => this.Count)));
                OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
                // With reset, listeners get one Reset and must rebuild. Otherwise they get one Add
                // event per item, raised after all the items are already in the list.
                if (reset)
                {
                    OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
                }
                else
                {
                    foreach (DrawingObjectViewModel c in list)
                    {
                        OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, c));
                    }
                }
            }
        }

        public void RemoveRange(IEnumerable collection)
        {
            this.RemoveRange(collection, false);
        }

        public void RemoveRange(IEnumerable collection, bool reset)
        {
            CheckReentrancy();

            if (null == collection || null == this.Items)
            {
                return;
            }

            if (reset)
            {
                _deferNotification = true;
                // Remove ignores items that are not present, and a Reset is raised even if nothing
                // was removed.
                foreach (DrawingObjectViewModel c in collection)
                {
                    this.Remove(c);
                }
                _deferNotification = false;

                OnPropertyChanged(new PropertyChangedEventArgs(PropertySupport.ExtractPropertyName(() => this.Count)));
                OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
                OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            }
            else
            {
                // Without reset, each removal raises its own Count, Item[] and Remove events
                // through the base class.
                foreach (DrawingObjectViewModel c in collection)
                {
                    this.Remove(c);
                }
            }
        }

        public void Sort(IComparer comparer)
        {
            CheckReentrancy();

            // No comparer, or fewer than two items, leaves the order as it is and raises nothing.
            if (null == comparer || 2 > this.Items.Count)
            {
                return;
            }

            _deferNotification = true;

            DrawingObjectViewModel[] workArray = new DrawingObjectViewModel[this.Items.Count];
            this.Items.CopyTo(workArray, 0);
            // Array.Sort is not stable, so items that the comparer calls equal may change places.
            Array.Sort(workArray, comparer);
            for (int i = 0; i < workArray.Length; i++)
            {
                // Each assignment goes through SetItem, which rewrites both lists at index i.
                this[i] = workArray[i];
            }

            _deferNotification = false;

            // Count is unchanged, so only Item[] and Reset are raised.
            OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        public int GetSelectedCount(PenID? penId)
        {
            return GetSelectedCount(penId, DrawingObjectType.None);
        }

        /// <summary>
        /// A null penId matches any owner, and DrawingObjectType.None matches any type. For
        /// example, with three selected items of which pen P owns two, GetSelectedCount(P) is 2 and
        /// GetSelectedCount(null) is 3.
        /// </summary>
        public int GetSelectedCount(PenID? penId, DrawingObjectType type)
        {
            int count = 0;
            if (null == penId)
            {
                if (DrawingObjectType.None == type)
                {
                    foreach (var drawObj in this)
                    {
                        if (drawObj.IsSelected)
                        {
                            count++;
                        }
                    }
                }
                else
                {
                    foreach (var drawObj in this)
                    {
                        if (drawObj.IsSelected && drawObj.Type == type)
                        {
                            count++;
                        }
                    }
                }
            }
            else
            {
                if (DrawingObjectType.None == type)
                {
                    foreach (var drawObj in this)
                    {
                        if (drawObj.IsSelected && drawObj.OwnerId == penId.Value)
                        {
                            count++;
                        }
                    }
                }
                else
                {
                    foreach (var drawObj in this)
                    {
                        if (drawObj.IsSelected &&
                            drawObj.OwnerId == penId.Value &&
                            drawObj.Type == type)
                        {
                            count++;
                        }
                    }
                }
            }

            return count;
        }

        #endregion
    }
}
