using System;

namespace WpfApplicationFramework.Service.Application
{
    /// <summary>
    /// Represents an attribute class that identified the resource package definition.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class ResourcePackageAttribute : Attribute
    {
        /// <summary>
        /// Initializes a new instance of the 
        /// ResourcePackageAttribute class.
        /// </summary>
        public ResourcePackageAttribute(string name)
        {
            this.Name = name;
        }

        /// <summary>
        /// Gets a given name for this package.
        /// </summary>
        public string Name { get; private set; }
    }
}
