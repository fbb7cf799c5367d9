/*
 * Names a service class; ServiceProvider finds it by this name, and with Singleton = true keeps
 * the one instance it creates.
 */
using System;

namespace WpfApplicationFramework.Service
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class ServiceAttribute : Attribute
    {
        public ServiceAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        public bool Singleton { get; set; }
    }
}
