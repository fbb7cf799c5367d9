/*
 * Names a model class; with AutoRegister set, ModelBase adds each instance to the application
 * service's Models when it is constructed.
 */
using System;

namespace WpfApplicationFramework.Model
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class ModelAttribute : Attribute
    {
        public ModelAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        public bool AutoRegister { get; set; }
    }
}
