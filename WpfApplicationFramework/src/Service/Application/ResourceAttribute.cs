using System;

namespace WpfApplicationFramework.Service.Application
{
    /// <summary>
    /// Represents a class that combines the attribute unique ID with the property name.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = false)]
    public sealed class ResourceAttribute : Attribute
    {
        /// <summary>
        /// Initializes a new instance of the  ResourceAttribute class.
        /// </summary>
        public ResourceAttribute(string name, string id)
        {
            this.Name  = name;
            this.ID = id;
        }

        /// <summary>
        /// Gets the name of the attribute.
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// Gets the ID of the resource.
        /// </summary>
        public string ID { get; private set; }
    }
}
