using System;
using System.Reflection;

namespace WpfApplicationFramework.View
{
    /// <summary>
    /// Represents an attribute used to associate a view assembly with a view model assembly.
    /// </summary>
    /// <remarks>
    /// <para>This class cannot be inherited.</para>
    /// </remarks>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple=true, Inherited = false)]
    public sealed class ViewEntryAttribute : Attribute
    {
        /// <summary>
        /// Initializes the <see cref="ViewEntryAttribute"/> class.
        /// </summary>
        /// <param name="type">The specialized type as a concrete view.</param>
        public ViewEntryAttribute(Type type)
            : this(type, null)
        { }

        /// <summary>
        /// Initializes the <see cref="ViewEntryAttribute"/> class.
        /// </summary>
        /// <param name="type">The specialized type as a concrete view.</param>
        /// <param name="name">The unique view name.</param>
        public ViewEntryAttribute(Type type, string name)
        {
            if (type == null)
                throw new ViewException("'type' argument is null.", MethodBase.GetCurrentMethod(), new ArgumentNullException("type"));

            this.AssemblyFile = type.Assembly.Location;
            this.TypeName = type.FullName;
            this.Name = !String.IsNullOrEmpty(name) ? name : type.FullName;
        }

        /// <summary>
        /// Gets the assembly file path of the specialized type.
        /// </summary>
        public string AssemblyFile { get; private set; }
        
        /// <summary>
        /// Gets the name of the specialized type.
        /// </summary>
        public string TypeName { get; private set; }
        
        /// <summary>
        /// Gets a unique view name.
        /// </summary>
        public string Name { get; private set; }
    }
}
