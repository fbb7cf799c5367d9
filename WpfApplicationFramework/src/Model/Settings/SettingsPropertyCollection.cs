/*
 * The settings of one section (application or user) of a SettingsModelBase, keyed by ID.
 * SettingsPropertyValueChanged reports a change of any held setting's value.
 */
using System;
using System.Collections.Generic;

namespace WpfApplicationFramework.Model.Settings
{
    public sealed class SettingsPropertyCollection : IEnumerable<SettingsProperty>
    {
        readonly Dictionary<string, SettingsProperty> _props = new Dictionary<string, SettingsProperty>();

        public SettingsPropertyCollection(SettingsModelBase owner)
        {
            Owner = owner;
        }

        public event EventHandler<SettingsPropertyValueChangedEventArgs> SettingsPropertyValueChanged;

        public SettingsModelBase Owner { get; private set; }

        public int Count
        {
            get { lock (_props) return _props.Count; }
        }

        public SettingsProperty this[string id]
        {
            get
            {
                SettingsProperty prop;
                TryGet(id, out prop);
                return prop;
            }
        }

        public void Add(SettingsProperty prop)
        {
            lock (_props)
            {
                _props.Add(prop.ID, prop);
                prop.Collection = this;
            }
        }

        public void Add(string id, object value)
        {
            Add(id, value, false);
        }

        /// <summary>
        /// Adds a setting with the given value; with overwrite set, a setting already held under
        /// the ID takes the value instead (and reports the change).
        /// </summary>
        public void Add(string id, object value, bool overwrite)
        {
            SettingsProperty prop;
            if (overwrite && TryGet(id, out prop))
            {
                prop.Value = value;
                return;
            }
            Add(new SettingsProperty(id, value, value != null ? value.GetType() : null));
        }

        public void Clear()
        {
            lock (_props)
            {
                foreach (var prop in _props.Values)
                {
                    prop.Collection = null;
                }
                _props.Clear();
            }
        }

        public bool Contains(string id)
        {
            lock (_props) return _props.ContainsKey(id);
        }

        public bool Remove(string id)
        {
            lock (_props)
            {
                SettingsProperty prop;
                if (!_props.TryGetValue(id, out prop))
                {
                    return false;
                }
                prop.Collection = null;
                return _props.Remove(id);
            }
        }

        public bool TryGet(string id, out SettingsProperty prop)
        {
            prop = null;
            if (id == null)
            {
                return false;
            }
            lock (_props) return _props.TryGetValue(id, out prop);
        }

        internal void OnSettingsPropertyValueChanged(SettingsProperty prop, object newValue, object oldValue)
        {
            var handler = SettingsPropertyValueChanged;
            if (handler != null)
            {
                handler(this, new SettingsPropertyValueChangedEventArgs(prop, newValue, oldValue));
            }
        }

        public IEnumerator<SettingsProperty> GetEnumerator()
        {
            lock (_props) return new List<SettingsProperty>(_props.Values).GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
