/*
 * Marks a class as a named package of settings properties. The name is stored as given with no
 * check, so null or empty names are accepted. Only one mark is allowed per class, and Inherited =
 * false means a subclass is not treated as a package through its base.
 */
namespace WpfApplicationFramework.Model.Settings  
{  
    using System;  
  
    /// <summary>  
    /// Defines a custom attribute which indicates that a class is a settings  
    /// property package that can be persisted.  
    /// </summary>  
    [AttributeUsage(  
        AttributeTargets.Class,  
        AllowMultiple = false,  
        Inherited = false)]  
    public sealed class SettingsPropertyPackageAttribute : Attribute  
    {  
        /// <summary>  
        /// Initializes a new instance of the  
        /// SettingsPropertyPackageAttribute class.  
        /// </summary>  
        /// <param name="name">The package name.</param>  
        public SettingsPropertyPackageAttribute(string name)  
        {  
            this.Name = name;  
        }  
  
        /// <summary>  
        /// Gets the package name.  
        /// </summary>  
        /// <value>The package name.</value>  
        public string Name  
        {  
            get;  
            private set;  
        }  
    }  
}
