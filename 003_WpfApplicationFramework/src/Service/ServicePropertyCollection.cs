/*
 * Keeps the ServiceProperty entries of one IService keyed by name, and every member reads or
 * writes the dictionary only while holding a lock on it. Adding, removing and clearing are
 * internal, so only the framework fills the collection. Lookup by name, lookup by name plus
 * sub-name for nested collections, and enumeration are public. Enumeration hands out a copied
 * list, so callers iterate outside the lock.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace WpfApplicationFramework.Service
{
    public sealed class ServicePropertyCollection
        : IEnumerable<ServiceProperty>
    {
        #region Fields

        private readonly Dictionary<string, ServiceProperty> _props =
            new Dictionary<string, ServiceProperty>();

        #endregion

        #region Constructors

        internal ServicePropertyCollection(IService owner)
        {
            Owner = owner;
        }

        #endregion

        #region Properties

        public IService Owner
        {
            get;
            private set;
        }

        public int Count
        {
            get
            {
                lock (_props)
                {
                    return _props.Count;
                }
            }
        }

        /// <summary>
        /// Returns null instead of throwing when no entry has this name.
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
        /// Two-level lookup: the entry named name must hold a nested ServicePropertyCollection as
        /// its Value, and subName is then looked up in that collection's dictionary.
        /// </summary>
        public ServiceProperty this[string name, string subName]
        {
            get
            {
                lock (_props)
                {
                    var prop = default(ServiceProperty);
                    if (_props.TryGetValue(name, out prop))
                    {
                        var subCollection = prop.Value as ServicePropertyCollection;
                        // Cleared here so that when the value is not a nested collection, or
                        // subName is missing there, the result is null rather than the outer
                        // entry.
                        prop = null;
                        if (subCollection != null)
                        {
                            subCollection._props.TryGetValue(subName, out prop);
                        }
                    }

                    return prop;
                }
            }
        }

        #endregion

        #region Methods

        #region Internal Methods

        /// <summary>
        /// Keyed by prop.Name; Dictionary.Add throws ArgumentException if that name is already
        /// present, so a duplicate is rejected rather than replacing the existing entry.
        /// </summary>
        internal void Add(ServiceProperty prop)
        {
            lock (_props)
            {
                _props.Add(prop.Name, prop);
            }
        }

        /// <summary>
        /// The nested Add takes the same lock again on the same thread; Monitor locks are
        /// re-entrant, so this does not block.
        /// </summary>
        internal void Add(PropertyInfo propInfo)
        {
            lock (_props)
            {
                Add(new ServiceProperty(Owner, propInfo));
            }
        }

        internal void Add(PropertyInfo propInfo, string name)
        {
            lock (_props)
            {
                Add(new ServiceProperty(Owner, propInfo, name));
            }
        }

        internal void Clear()
        {
            lock (_props)
            {
                _props.Clear();
            }
        }

        #endregion

        #region Public Methods

        public bool Contains(string name)
        {
            lock (_props)
            {
                return _props.ContainsKey(name);
            }
        }

        internal bool Remove(string name)
        {
            lock (_props)
            {
                return _props.Remove(name);
            }
        }

        public bool TryGet(string name, out ServiceProperty prop)
        {
            lock (_props)
            {
                return _props.TryGetValue(name, out prop);
            }
        }

        #endregion

        #endregion

        #region IEnumerable<ServiceProperty> Members

        IEnumerator IEnumerable.GetEnumerator()
        {
            lock (_props)
            {
                return ((IEnumerable<ServiceProperty>)this).GetEnumerator();
            }
        }

        IEnumerator<ServiceProperty> IEnumerable<ServiceProperty>.GetEnumerator()
        {
            lock (_props)
            {
                // Copies the values while locked, and the returned enumerator walks this snapshot,
                // so later Add, Remove or Clear calls neither show up in it nor invalidate it.
                var values = new List<ServiceProperty>(_props.Count);
                foreach (var pair in _props)
                {
                    values.Add(pair.Value);
                }
                return values.GetEnumerator();
            }
        }

        #endregion
    }
}
