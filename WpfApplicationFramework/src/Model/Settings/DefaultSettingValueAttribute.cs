/*
 * Marks a settings property with the text form of its default value, and rejects null or empty
 * text when the attribute is constructed. The text is kept exactly as given; this class does no
 * conversion to the property's type.
 */
namespace WpfApplicationFramework.Model.Settings  
{  
    using System;  
    using System.Reflection;  
  
    /// <summary>  
    /// Defines a custom attribute that can be applied to a settings property  
    /// and is used to provide a text representation for the default value of  
    /// that settings property.  
    /// </summary>  
    [AttributeUsage(  
        AttributeTargets.Property,  
        AllowMultiple = false,  
        Inherited = false)]  
    public sealed class DefaultSettingValueAttribute : Attribute  
    {  
        /// <summary>  
        /// Initializes a new instance of the DefaultSettingValueAttribute  
        /// class.  
        /// </summary>  
        /// <param name="value">The text representation.</param>  
        public DefaultSettingValueAttribute(string value)  
        {  
            // Attribute constructors run when the attribute is read by reflection, not at compile
            // time. So an argument such as [DefaultSettingValue("")] throws only when the
            // attribute is fetched, as a SettingsModelException wrapping an ArgumentException for
            // "value".
            if (string.IsNullOrEmpty(value))  
            {  
                ArgumentException argExc = new ArgumentException(  
                    "Invalid argument.", "value");  
                throw new SettingsModelException(  
                    argExc.Message,  
                    MethodBase.GetCurrentMethod(),  
                    argExc);  
            }  
  
            this.Value = value;  
        }  
  
        /// <summary>  
        /// Gets the text representation of the default value which is extracted  
        /// from the annotated property.  
        /// </summary>  
        /// <value>The text representation.</value>  
        public string Value  
        {  
            get;  
            private set;  
        }  
    }  
}
