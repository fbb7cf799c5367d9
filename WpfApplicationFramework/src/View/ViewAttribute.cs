using System;
using System.Reflection;

namespace WpfApplicationFramework.View
{
    /// <summary>
    /// Represents attributes that are used to associate a view with a view model type.
    /// </summary>
    /// <remarks>
    /// <para>This class cannot be inherited.</para>
    /// </remarks>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class ViewAttribute : Attribute
    {
        /// <summary>
        /// Initializes the <see cref="ViewAttribute"/> class.
        /// </summary>
        /// <param name="name">A unique view name.</param>
        public ViewAttribute(string name)
        {
            if (String.IsNullOrEmpty(name))
                throw new ViewException("'name' argument is invalid.", MethodBase.GetCurrentMethod(), new ArgumentException());
            
            this.Name = name;
            this.AutoRegister = true;
        }

        /// <summary>
        /// Gets a unique view name.
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// Gets or sets a value indicating whether it is registered in the view manager automatically.
        /// </summary>
        public bool AutoRegister { get; set; }
    }
}
