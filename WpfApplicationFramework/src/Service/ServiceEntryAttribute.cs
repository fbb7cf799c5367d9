/*
 * Lists a service class of an assembly: ServiceProvider reads these assembly attributes to learn
 * which [Service] classes the assembly offers.
 */
using System;

namespace WpfApplicationFramework.Service
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true, Inherited = false)]
    public sealed class ServiceEntryAttribute : Attribute
    {
        public ServiceEntryAttribute(Type type)
        {
            Type = type;
        }

        public Type Type { get; private set; }
    }
}
