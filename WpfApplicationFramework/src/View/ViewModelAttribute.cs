/*
 * Names a view-model class; with AutoRegister set, ViewModelBase adds each instance to the
 * application service's ViewModels when it is constructed.
 */
using System;

namespace WpfApplicationFramework.View
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class ViewModelAttribute : Attribute
    {
        public ViewModelAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        public bool AutoRegister { get; set; }
    }
}
