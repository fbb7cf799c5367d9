/*
 * Event data for a settings value change, carrying the changed SettingsProperty with its new and
 * old values; the setters are private, so the values are fixed at construction.
 */
using System;

namespace WpfApplicationFramework.Model.Settings
{
    public class SettingsPropertyValueChangedEventArgs
        : EventArgs
    {
        #region Constructors

        /// <summary>
        /// Note the argument order: the new value comes before the old value.
        /// </summary>
        public SettingsPropertyValueChangedEventArgs(SettingsProperty prop, object newValue, object oldValue)
        {
            Property = prop;
            NewValue = newValue;
            OldValue = oldValue;
        }

        #endregion

        #region Properties

        public SettingsProperty Property
        {
            get;
            private set;
        }

        public object NewValue
        {
            get;
            private set;
        }

        public object OldValue
        {
            get;
            private set;
        }

        #endregion
    }
}
