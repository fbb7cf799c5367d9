/*
 * Marks a view-model property (or ICommand property) that ViewModelBase collects into its
 * Properties (or Commands), under Name when one is given.
 */
using System;

namespace WpfApplicationFramework.View
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public sealed class ViewModelPropertyAttribute : Attribute
    {
        public ViewModelPropertyAttribute()
        {
        }

        public ViewModelPropertyAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }
}
