/*
 * Names a service that a service class's constructor takes: ServiceProvider gets each one and
 * passes them to the constructor in Order.
 */
using System;

namespace WpfApplicationFramework.Service
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
    public sealed class DependencyServiceAttribute : Attribute
    {
        public DependencyServiceAttribute(Type serviceType)
            : this(serviceType, null)
        {
        }

        public DependencyServiceAttribute(Type serviceType, string serviceName)
        {
            ServiceType = serviceType;
            ServiceName = serviceName;
        }

        public Type ServiceType { get; private set; }

        public string ServiceName { get; private set; }

        public int Order { get; set; }
    }
}
