using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Reflection;
using WpfApplicationFramework.View;

namespace WpfApplicationFramework.Service.Application
{
    /// <summary>
    /// Represents a collection of view model.
    /// </summary>
    public sealed class ViewModelCollection : IEnumerable<IViewModel>
    {
        private readonly List<WeakReference> _viewModels = new List<WeakReference>();

        internal ViewModelCollection()
        { }

        /// <summary>
        /// Gets the number of the elements in this collection.
        /// </summary>
        public int Count
        {
            get 
            {
                try
                {
                    lock (_viewModels)
                    {
                        return this.GetStrongReferenceList().Count;
                    }
                }
                catch (Exception ex)
                {
                    throw new ApplicationServiceException(
                        ex.Message, MethodBase.GetCurrentMethod(), ex);
                }
            }
        }

        /// <summary>
        /// Gets the element at the specified index.
        /// </summary>
        /// <param name="index">The index of the requested element.</param>
        public IViewModel this[int index]
        {
            get
            {
                try
                {
                    lock (_viewModels)
                    {
                        return this.GetStrongReferenceList()[index];
                    }
                }
                catch (Exception ex)
                {
                    throw new ApplicationServiceException(
                        ex.Message, MethodBase.GetCurrentMethod(), ex);
                }
            }
        }

        /// <summary>
        /// Gets the element that has the specified name.
        /// </summary>
        /// <param name="name">The name of a requested view model.</param>
        public IViewModel this[string name]
        {
            get
            {
                try
                {
                    lock (_viewModels)
                    {
                        if (name == null)
                            throw new ArgumentNullException("name", "'name' argument is null.");

                        foreach (var v in this.GetStrongReferenceList())
                        {
                            if (v.Name == name)
                                return v;
                        }
                    }
                    throw new ArgumentException(
                        string.Format("Not found ViewModel. >> {0}", name), "name");
                }
                catch (Exception ex)
                {
                    throw new ApplicationServiceException(ex.Message,
                            MethodBase.GetCurrentMethod(), ex);
                }
            }
        }

        /// <summary>
        /// Adds an item to the <see cref="System.Collections.Generic.ICollection`1"/>.
        /// </summary>
        /// <param name="viewModel">The object to add to the 
        /// <see cref="System.Collections.Generic.ICollection`1"/>.
        /// </param>
        public bool Add(IViewModel viewModel)
        {
            try
            {
                lock (_viewModels)
                {
                    if (viewModel == null)
                        throw new ArgumentNullException("viewModel");
                    
                    if (this.GetStrongReferenceList().Contains(viewModel))
                        return false;

                    _viewModels.Add(new WeakReference(viewModel));
                    return true;
                }
            }
            catch (Exception ex)
            {
                throw new ApplicationServiceException(
                    ex.Message, MethodBase.GetCurrentMethod(), ex);
            }
        }

        /// <summary>
        /// Removes all items from the <see cref="System.Collections.Generic.ICollection`1"/>.
        /// </summary>
        public void Clear()
        {
            try
            {
                lock (_viewModels)
                {
                    _viewModels.Clear();
                }
            }
            catch (Exception ex)
            {
                throw new ApplicationServiceException(
                    ex.Message, MethodBase.GetCurrentMethod(), ex);
            }
        }
        
        /// <summary>
        /// Determines whether the <see cref="System.Collections.Generic.ICollection`1"/> 
        /// contains a specific value.
        /// </summary>
        /// <param name="viewModel">The object to locate in the 
        /// <see cref="System.Collections.Generic.ICollection`1"/>.
        /// </param>
        /// <returns>true if item is found in the <see cref="System.Collections.Generic.ICollection`1"/>; 
        /// otherwise, false.
        /// </returns>
        public bool Contains(IViewModel viewModel)
        {
            try
            {
                lock (_viewModels)
                {
                    if (viewModel == null)
                        throw new ArgumentNullException("viewModel");
                    
                    return this.GetStrongReferenceList().Contains(viewModel);
                }
            }
            catch (Exception ex)
            {
                throw new ApplicationServiceException(
                    ex.Message, MethodBase.GetCurrentMethod(), ex);
            }
        }
        
        /// <summary>
        /// Determines whether the <see cref="System.Collections.Generic.ICollection`1"/> 
        /// contains the specified view model.
        /// </summary>
        /// <param name="name">The name of a view model.
        /// </param>
        /// <returns>true if the view model with the specified name is found in the 
        /// <see cref="System.Collections.Generic.ICollection`1"/> ; otherwise, false.
        /// </returns>
        public bool Contains(string name)
        {
            try
            {
                lock (_viewModels)
                {
                    if (string.IsNullOrEmpty(name))
                        throw new ArgumentException("Argument is invalid.", "name");

                    foreach (var v in this.GetStrongReferenceList())
                    {
                        if (v.Name == name)
                            return true;
                    }
                    return false;
                }
            }
            catch (Exception ex)
            {
                throw new ApplicationServiceException(ex.Message,
                        MethodBase.GetCurrentMethod(), ex);
            }
        }
        
        /// <summary>
        /// Removes the first occurrence of a specific object from the 
        /// <see cref="System.Collections.Generic.ICollection`1"/>.
        /// </summary>
        /// <param name="viewModel">The object to remove from the 
        /// <see cref="System.Collections.Generic.ICollection`1"/>.
        /// </param>
        /// <returns>true if item was successfully removed from the 
        /// <see cref="System.Collections.Generic.ICollection`1"/> ; otherwise, false. 
        /// This method also returns false if item is not found in the original 
        /// <see cref="System.Collections.Generic.ICollection`1"/> .
        /// </returns>
        public bool Remove(IViewModel viewModel)
        {
            try
            {
                lock (_viewModels)
                {
                    if (viewModel == null)
                        throw new ArgumentNullException("viewModel");
                    
                    var isfound = false;
                    for (int i = _viewModels.Count - 1; i >= 0; i--)
                    {
                        var vm = _viewModels[i].Target as IViewModel;
                        if (vm == null)
                        {
                            _viewModels.RemoveAt(i);
                            continue;
                        }

                        if (vm == viewModel)
                        {
                            _viewModels.RemoveAt(i);
                            isfound = true;
                        }
                    }
                    return isfound;
                }
            }
            catch (Exception ex)
            {
                throw new ApplicationServiceException(
                    ex.Message, MethodBase.GetCurrentMethod(), ex);
            }
        }
        
        /// <summary>
        /// Removes the view model with the specified name from the 
        /// <see cref="System.Collections.Generic.ICollection`1"/>.
        /// </summary>
        /// <param name="name">The name of a view model to remove from the 
        /// <see cref="System.Collections.Generic.ICollection`1"/>.
        /// </param>
        /// <returns>true if the view model with the specified name is successfully removed from the 
        /// <see cref="System.Collections.Generic.ICollection`1"/> ; otherwise, false. 
        /// This method also returns false if the view model with the specified name is not found in the original 
        /// <see cref="System.Collections.Generic.ICollection`1"/> .
        /// </returns>
        public bool Remove(string name)
        {
            try
            {
                lock (_viewModels)
                {
                    if (string.IsNullOrEmpty(name))
                        throw new ArgumentException("Argument is invalid.", "name");

                    var isfound = false;
                    for (int i = _viewModels.Count - 1; i >= 0; i--)
                    {
                        var vm = _viewModels[i].Target as IViewModel;
                        if (vm == null)
                        {
                            _viewModels.RemoveAt(i);
                            continue;
                        }

                        if (!isfound && vm.Name == name)
                        {
                            _viewModels.RemoveAt(i);
                            isfound = true;
                        }
                    }
                    return isfound;
                }
            }
            catch (Exception ex)
            {
                throw new ApplicationServiceException(
                    ex.Message, MethodBase.GetCurrentMethod(), ex);
            }
        }
        
        /// <summary>
        /// Gets the view model associated with the specified key.
        /// </summary>
        /// <param name="name">The name of a view model.</param>
        /// <param name="viewModel">When this method returns, contains the view model associated with 
        /// the specified key, if the key is found; otherwise, the null.</param>
        /// <returns>true if the key is found; otherwise, false.</returns>
        public bool TryGet(string name, out IViewModel viewModel)
        {
            try
            {
                lock (_viewModels)
                {
                    if (string.IsNullOrEmpty(name))
                        throw new ArgumentException("Argument is invalid.", "name");

                    viewModel = null;
                    foreach (var v in this.GetStrongReferenceList())
                    {
                        if (v.Name == name)
                        {
                            viewModel = v;
                            break;
                        }
                    }
                    return viewModel != null;
                }
            }
            catch (Exception ex)
            {
                throw new ApplicationServiceException(ex.Message,
                        MethodBase.GetCurrentMethod(), ex);
            }
        }

        private IList<IViewModel> GetStrongReferenceList()
        {
            var list = new List<IViewModel>();
            for (int i = _viewModels.Count - 1; i >= 0; i--)
            {
                var vm = _viewModels[i].Target as IViewModel;
                if (vm == null)
                    _viewModels.RemoveAt(i);
                else
                    list.Add(vm);
            }
            return list;
        }

        #region IEnumerable<T> members

        IEnumerator IEnumerable.GetEnumerator()
        {
            lock (_viewModels)
            {
                return ((IEnumerable<IViewModel>)this).GetEnumerator();
            }
        }

        IEnumerator<IViewModel> IEnumerable<IViewModel>.GetEnumerator()
        {
            lock (_viewModels)
            {
                return this.GetStrongReferenceList().GetEnumerator();
            }
        }
        #endregion
    }
}
