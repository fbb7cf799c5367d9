/*
 * Creates the accessor of a property: it calls the property's public or non-public get and set
 * methods through reflection.
 */
using System;
using System.Reflection;

namespace WpfApplicationFramework
{
    public static class PropertyAccessorFactory
    {
        public static IPropertyAccessor CreateAccessor(PropertyInfo propInfo)
        {
            if (propInfo == null)
            {
                throw new ArgumentNullException("propInfo");
            }
            return new PropertyAccessor(propInfo);
        }

        sealed class PropertyAccessor : IPropertyAccessor
        {
            readonly MethodInfo _getter;
            readonly MethodInfo _setter;

            public PropertyAccessor(PropertyInfo propInfo)
            {
                _getter = propInfo.GetGetMethod(true);
                _setter = propInfo.GetSetMethod(true);
            }

            public bool HasGetAccessor
            {
                get { return _getter != null; }
            }

            public bool HasSetAccessor
            {
                get { return _setter != null; }
            }

            public object GetValue(object target)
            {
                return _getter.Invoke(_getter.IsStatic ? null : target, null);
            }

            public void SetValue(object target, object value)
            {
                _setter.Invoke(_setter.IsStatic ? null : target, new object[] { value });
            }
        }
    }
}
