/*
 * Helpers that resolve resources through the application service and read ResourceAttribute and
 * ResourcePackageAttribute-style metadata by reflection. A resource package is a public sealed
 * nested class whose public properties carry a ResourceAttribute that maps a display name to an
 * ID. GetResource goes through a weakly cached IApplicationService. The other members only inspect
 * types and expressions, so they do not depend on that service.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Linq.Expressions;

namespace WpfApplicationFramework.Service.Application
{
    /// <summary>
    /// Provides some methods for resource.
    /// </summary>
    public static class ResourceDictionaryHelper
    {
        /// <summary>
        /// This holds the last service found. It is weak, so the cache does not keep the service
        /// alive, and a collected target triggers a fresh lookup.
        /// </summary>
        static WeakReference _appsrv = null;

        /// <summary>
        /// Gets the resource that is associated with the specified ID and type.
        /// </summary>
        /// <param name="id">The ID of a resource.</param>
        /// <returns>The object associated to the ID.</returns>
        public static T GetResource<T>(string id)
        {
            IApplicationService appsrv;

            try
            {
                if (_appsrv == null)
                {
                    // If the lookup returns null, the weak reference wraps null. Its Target is
                    // then null, so the next call looks the service up again.
                    appsrv = ServiceProvider.Default.GetService<IApplicationService>(typeof(IApplicationService));
                    _appsrv = new WeakReference(appsrv);
                }
                else
                {
                    if ((appsrv = _appsrv.Target as IApplicationService) == null)
                    {
                        appsrv = ServiceProvider.Default.GetService<IApplicationService>(typeof(IApplicationService));
                        _appsrv = new WeakReference(appsrv);
                    }
                }
                if (appsrv == null)
                {
                    // With no service available, the result is default(T): null for reference
                    // types, 0 for int.
                    return default(T);
                }
                return appsrv.ResourceDictionary.GetResource<T>(id);
            }
            catch (Exception)
            {
                // Any failure, including a missing ID inside the dictionary, also yields
                // default(T). Callers therefore cannot tell "not found" from "error".
                return default(T);
            }
        }

        /// <summary>
        /// Gets a resource collection.
        /// </summary>
        /// <param name="packageType">The type of a resource package that have resources.</param>
        /// <returns>A resource collection include resource information.</returns>
        public static ResourceCollection GetResources(Type packageType)
        {
            // Only public properties are scanned, both instance and static.
            var properties = packageType.GetProperties();

            var collection = new ResourceCollection();

            foreach (var propInfo in properties)
            {
                object[] attrs = 
                    propInfo.GetCustomAttributes(typeof(ResourceAttribute), false);
                if (attrs != null && attrs.Length > 0)
                {
                    // AllowMultiple is false on ResourceAttribute, so attrs[0] is the only one.
                    var attrib = attrs[0] as ResourceAttribute;
                    // The entry is keyed by the attribute's Name, not its ID, together with the
                    // property that carries it.
                    collection.Add(new Resource(attrib.Name, propInfo));
                }
            }

            return collection;
        }

        public static Type[] GetPackages(Type parentPackageType)
        {
            var types = parentPackageType.GetNestedTypes();
            var packages = new List<Type>();
            foreach (var type in types)
            {
                // A static nested class is both abstract and sealed, so it passes this test. A
                // public nested class that is not sealed is skipped.
                if (type.IsClass && type.IsSealed && type.IsNestedPublic)
                {
                    packages.Add(type);
                }
            }
            return packages.ToArray();
        }

        public static string GetResourceID(Type parentPackageType, string resourceName)
        {
            var properties = parentPackageType.GetProperties();

            foreach (var propInfo in properties)
            {
                object[] attrs = 
                    propInfo.GetCustomAttributes(typeof(ResourceAttribute), false);

                if (attrs != null && attrs.Length > 0)
                {
                    var attrib = attrs[0] as ResourceAttribute;
                    // The match ignores case, so "title" finds an attribute named "Title". The
                    // first match in property order wins, and null means no match.
                    if (String.Compare(resourceName, attrib.Name, true) == 0)
                    {
                        return attrib.ID;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Gets a resource ID that the specified external resource name associates.
        /// </summary>
        /// <typeparam name="T">The package type.</typeparam>
        /// <param name="propExpression">The property expression with resource ID.</param>
        /// <returns>The resource ID as a string. or null.</returns>
        public static string GetResourceID<T>(Expression<Func<T>> propExpression)
        {
            if (propExpression == null)
            {
                var ex = new ArgumentNullException("propExpression", "Argument is null.");
                throw new ApplicationServiceException(ex.Message,
                        MethodBase.GetCurrentMethod(), ex);
            }

            // This handles a lambda such as () => Package.Title. A method call, or a value-type
            // property read through Func<object>, yields a non-member body and is rejected.
            var body = propExpression.Body as MemberExpression;
            if (body == null)
            {
                var ex = new NotSupportedException("The expression is not a member access expression.");
                throw new ApplicationServiceException(ex.Message,
                        MethodBase.GetCurrentMethod(), ex);
            }

            // Field access passes the member check but fails here.
            var pi = body.Member as PropertyInfo;
            if (pi == null)
            {
                var ex = new NotSupportedException("The member access expression does not access a property.");
                throw new ApplicationServiceException(ex.Message,
                        MethodBase.GetCurrentMethod(), ex);
            }

            object[] attrs = body.Member.GetCustomAttributes(typeof(ResourceAttribute), false);
            // A property without ResourceAttribute gives null, not an exception.
            if (attrs == null || attrs.Length == 0)
                return null;
            return ((ResourceAttribute)attrs[0]).ID;
        }
    }
}
