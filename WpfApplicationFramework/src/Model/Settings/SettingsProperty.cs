/*
 * One setting: its ID, value type and value. A setting read from a file holds the value texts in
 * ValueStrings; its Value is converted from them (by the owning SettingsModelBase) on first read
 * and again after the texts change. Setting Value to a different value reports the change through
 * the collection that holds the setting.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace WpfApplicationFramework.Model.Settings
{
    public class SettingsProperty
    {
        readonly ValueStringCollection _valueStrings;
        object _value;
        bool _hasValue;

        public SettingsProperty(string id)
            : this(id, null, null)
        {
            _hasValue = false;
        }

        public SettingsProperty(string id, object value, Type type)
        {
            ID = id;
            Type = type ?? (value != null ? value.GetType() : null);
            _value = value;
            _hasValue = true;
            _valueStrings = new ValueStringCollection(this);
        }

        public string ID { get; private set; }

        public Type Type { get; set; }

        public SettingsSerializeAs SerializeAs { get; set; }

        /// <summary>The value texts read from the settings file.</summary>
        public IList<string> ValueStrings
        {
            get { return _valueStrings; }
        }

        public object Value
        {
            get
            {
                if (!_hasValue)
                {
                    var model = Collection != null ? Collection.Owner : null;
                    if (model != null && Type != null)
                    {
                        _value = model.DeserializeProperty(this);
                    }
                    _hasValue = true;
                }
                return _value;
            }
            set
            {
                var oldValue = Value;
                _value = value;
                _hasValue = true;
                if (Type == null && value != null)
                {
                    Type = value.GetType();
                }
                if (!Equals(oldValue, value) && Collection != null)
                {
                    Collection.OnSettingsPropertyValueChanged(this, value, oldValue);
                }
            }
        }

        /// <summary>The collection that holds this setting.</summary>
        internal SettingsPropertyCollection Collection { get; set; }

        sealed class ValueStringCollection : Collection<string>
        {
            readonly SettingsProperty _owner;

            public ValueStringCollection(SettingsProperty owner)
            {
                _owner = owner;
            }

            protected override void InsertItem(int index, string item)
            {
                base.InsertItem(index, item);
                _owner._hasValue = false;
            }

            protected override void SetItem(int index, string item)
            {
                base.SetItem(index, item);
                _owner._hasValue = false;
            }

            protected override void RemoveItem(int index)
            {
                base.RemoveItem(index);
                _owner._hasValue = false;
            }

            protected override void ClearItems()
            {
                base.ClearItems();
                _owner._hasValue = false;
            }
        }
    }
}
