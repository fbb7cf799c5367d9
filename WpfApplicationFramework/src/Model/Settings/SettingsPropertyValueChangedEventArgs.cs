/*
 * Carries one settings change to event handlers: the property involved plus its new and old
 * values. All three are fixed in the constructor and have private setters, so a handler cannot
 * replace what other handlers see.
 */
namespace WpfApplicationFramework.Model.Settings  
{  
    using System;  
  
    /// <summary>  
    /// Provides data for the model events that indicate that a settings  
    /// property value is to be changed or has been changed.  
    /// </summary>  
    public class SettingsPropertyValueChangedEventArgs : EventArgs  
    {  
        /// <summary>  
        /// Initializes a new instance of the  
        /// SettingsPropertyValueChangedEventArgs class.  
        /// </summary>  
        /// <param name="prop">The settings property.</param>  
        /// <param name="newValue">The new value.</param>  
        /// <param name="oldValue">The old value.</param>  
        public SettingsPropertyValueChangedEventArgs(  
            SettingsProperty prop, object newValue, object oldValue)  
        {  
            // Values are stored as given, with no null check. Mind the argument order: the new
            // value is the second argument and the old value the third. Both are typed object, so
            // handlers must cast them to the property's own type.
            this.Property = prop;  
            this.NewValue = newValue;  
            this.OldValue = oldValue;  
        }  
  
        /// <summary>  
        /// Gets the target settings property.  
        /// </summary>  
        /// <value>The settings property.</value>  
        public SettingsProperty Property  
        {  
            get;  
            private set;  
        }  
  
        /// <summary>  
        /// Gets the "new value" of the settings property.  
        /// </summary>  
        /// <value>An object that represents the "new value" of the settings  
        /// property.</value>  
        public object NewValue  
        {  
            get;  
            private set;  
        }  
  
        /// <summary>  
        /// Gets the "old value" of the settings property.  
        /// </summary>  
        /// <value>An object that represents the "old value" of the settings  
        /// property.</value>  
        public object OldValue  
        {  
            get;  
            private set;  
        }  
    }  
}
