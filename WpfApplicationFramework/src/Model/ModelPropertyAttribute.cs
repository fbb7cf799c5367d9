/*
 * Marks a model property that ModelBase collects into its Properties, under Name when one is given.
 */
using System;

namespace WpfApplicationFramework.Model
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public sealed class ModelPropertyAttribute : Attribute
    {
        public ModelPropertyAttribute()
        {
        }

        public ModelPropertyAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }
}
