using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows;

namespace WpfApplicationFramework.Service.Application
{
    internal abstract class ResourceDictionaryBase : IResourceDictionary
    {
        #region Private Members
        #endregion

        #region Fields

        protected string _id = string.Empty;
        protected string _source = string.Empty;
        protected string _namespace = string.Empty;
        protected string _keySuffix;
        protected int? _localeID;

        protected readonly ResourceDictionary _owner;
        protected object _lock = new object();

        #endregion

        #region Constructors

        public ResourceDictionaryBase()
        {
            _owner = null;
        }

        protected ResourceDictionaryBase(ResourceDictionary owner, string id)
        {
            _owner = owner;
            _id = id;
        }

        #endregion

        #region Public Methods & Properties

        #region IResourceDictionary Members

        /// <summary>
        /// Gets a value indicating the number of resource items within this resource dictionary.
        /// </summary>
        /// <value>
        /// A <see cref="System.Int32"/> value that indicates the number of resource items within this resource dictionary.
        /// </value>
        public int Count
        {
            get
            {
                lock (_lock)
                {
                    var cnt = OnGetResourceCount();
                    return cnt;
                }
            }
        }

        /// <summary>
        /// Gets the resource value with the specified key.
        /// </summary>
        /// <param name="key">The key of resource. the name is case-sensitive.</param>
        /// <returns>
        /// An object value that indicates the resource.
        /// If not found resource with the specified key, the method thrown <see cref="System.Collections.Generic.KeyNotFoundException"/>.
        /// </returns>
        public object this[string key]
        {
            get
            {
                lock (_lock)
                {
                    try
                    {
                        #region Check parameters

                        if (key == null)
                            throw new ArgumentNullException("key", "'key' is null.");

                        if (key.Length == 0)
                            throw new ArgumentException("'key' is empty string.", "key");

                        #endregion
                        var value = OnGetResource(key);
                        if (value == null)
                            throw new KeyNotFoundException(string.Format("Not found resource key. >> {0}", key));
                        return value;
                    }
                    catch (ApplicationServiceException)
                    {
                        throw;
                    }
                    catch (Exception e)
                    {
                        throw new ApplicationServiceException(e.Message, MethodBase.GetCurrentMethod(), e);
                    }
                }
            }
        }

        /// <summary>
        /// Gets the resource id of this instance.
        /// </summary>
        /// <value>
        /// The path of application-defined resource file.
        /// </value>
        /// <exception cref="System.InvalidOperationException">
        /// If the child is already owned by another parent, the property is not permitted to set.
        /// </exception>
        public string Source
        {
            get
            {
                lock (_lock)
                {
                    if (_owner != null)
                        return Path.Combine(_owner.Source, _id);
                    else
                        return _source;
                }
            }
            set
            {
                lock (_lock)
                {
                    if (_owner != null)
                    {
                        var e = new InvalidOperationException("It is not possible to set it because it has already been owned.");
                        throw new ApplicationServiceException(e.Message, MethodBase.GetCurrentMethod(), e);
                    }

                    _source = value;
                }
            }
        }

        /// <summary>
        /// Gets the namespace of resource key in this instance.
        /// </summary>
        /// <value>
        /// The namespace of application-defined resource key.
        /// This namespace is delimitter of each resource category.
        /// If this property is set to newly, the previous resource items are abandoned.
        /// </value>
        /// <exception cref="System.InvalidOperationException">
        /// If the child is already owned by another parent, the property is not permitted to set.
        /// </exception>
        public string Namespace
        {
            get
            {
                lock (_lock)
                {
                    if (_owner != null)
                        return string.Format("{0}.{1}", _owner.Namespace, _id);
                    else
                        return _namespace;
                }
            }
            set
            {
                lock (_lock)
                {
                    if (_owner != null)
                    {
                        var e = new InvalidOperationException("It is not possible to set it because it has already been owned.");
                        throw new ApplicationServiceException(e.Message, MethodBase.GetCurrentMethod(), e);
                    }

                    _namespace = value;
                }
            }
        }

        /// <summary>
        /// Gets the suffix string immediate preceding resource key.
        /// </summary>
        /// <value>
        /// The suffix string of resource key.
        /// If has parent node, the suffix string is returned from parent node.
        /// </value>
        /// <exception cref="System.InvalidOperationException">
        /// If the child is already owned by another parent, the property is not permitted.
        /// </exception>
        public string KeySuffix
        {
            get
            {
                lock (_lock)
                {
                    if (_owner != null)
                        return _owner.KeySuffix;
                    else
                        return _keySuffix;
                }
            }
            set
            {
                lock (_lock)
                {
                    if (_owner != null)
                    {
                        var e = new InvalidOperationException("It is not possible to set it because it has already been owned.");
                        throw new ApplicationServiceException(e.Message, MethodBase.GetCurrentMethod(), e);
                    }

                    _keySuffix = value;
                }
            }
        }

        /// <summary>
        /// Gets LCID (Locale ID) of this instance.
        /// </summary>
        /// <value>
        /// The LCID of application-defined resource.
        /// </value>
        /// <exception cref="System.InvalidOperationException">
        /// If the child is already owned by another parent, the property is not permitted.
        /// </exception>
        public int? LocaleID
        {
            get
            {
                lock (_lock)
                {
                    if (_owner != null)
                        return _owner._localeID;
                    else
                        return _localeID;
                }
            }
            set
            {
                lock (_lock)
                {
                    if (_owner != null)
                    {
                        var e = new InvalidOperationException("It is not possible to set it because it has already been owned.");
                        throw new ApplicationServiceException(e.Message, MethodBase.GetCurrentMethod(), e);
                    }

                    _localeID = value;
                }
            }
        }

        /// <summary>
        /// Gets inner resource dictionary list.
        /// </summary>
        /// <value>
        /// An array value of <see cref="WpfApplicationFramework.Service.Application.IResourceDictionary"/>,
        /// and if there is no inner dictionaries, return zero-length of resource dictionary array.
        /// Otherwise return inner resource dictionaries.
        /// </value>
        /// <seealso cref="XmlResourceDictionary"/>
        public IResourceDictionary[] InnerDictionaries
        {
            get
            {
                lock (_lock)
                {
                    var value = OnGetInnerDictionaries();
                    return value;
                }
            }
        }

        /// <summary>
        /// Return whether the specified key is existed or not.
        /// </summary>
        /// <param name="key">The resource key.</param>
        /// <returns>
        /// if the specified key is existed, the method returns true.
        /// otherwise, returns faluse. 
        /// </returns>
        public bool Contains(string key)
        {
            lock (_lock)
            {
                try
                {
                    #region Check parameters

                    if (key == null)
                        throw new ArgumentNullException("key", "'key' is null.");

                    if (key.Length == 0)
                        throw new ArgumentException("'key' is empty string.", "key");

                    #endregion
                    return OnGetResource(key) != null;
                }
                catch (ApplicationServiceException)
                {
                    throw;
                }
                catch (Exception e)
                {
                    throw new ApplicationServiceException(e.Message, MethodBase.GetCurrentMethod(), e);
                }
            }
        }


        /// <summary>
        /// Gets the resource value with the specified key.
        /// </summary>
        /// <param name="key">The key of resource. the name is case-sensitive.</param>
        /// <returns>The resource value.</returns>
        public object GetResource(string key)
        {
            lock (_lock)
            {
                try
                {
                    #region Check parameters

                    if (key == null)
                        throw new ArgumentNullException("key", "'key' is null.");

                    if (key.Length == 0)
                        throw new ArgumentException("'key' is empty string.", "key");

                    #endregion
                    return OnGetResource(key);
                }
                catch (Exception e)
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Gets the resource value with the specified key.
        /// </summary>
        /// <param name="key">The key of resource. the name is case-sensitive.</param>
        /// <returns>The resource value.</returns>
        public T GetResource<T>(string key)
        {
            lock (_lock)
            {
                try
                {
                    #region Check parameters

                    if (key == null)
                        throw new ArgumentNullException("key", "'key' is null.");

                    if (key.Length == 0)
                        throw new ArgumentException("'key' is empty string.", "key");

                    #endregion
                    return (T)OnGetResource(key);
                }
                catch (Exception e)
                {
                    return default(T);
                }
            }
        }


        /// <summary>
        /// Retreives the resource value with the specified key.
        /// </summary>
        /// <param name="key">The key of resource. the name is case-sensitive.</param>
        /// <param name="value">The resource value. when an error occurred, set null</param>
        /// <returns>
        /// If the resource was sucessfully retrieved from the specified key, returns true.
        /// otherwise, returns false.
        /// </returns>
        public bool TryGetResource(string key, out object res)
        {
            lock (_lock)
            {
                res = null;

                try
                {
                    #region Check parameters

                    if (key == null)
                        throw new ArgumentNullException("key", "'key' is null.");

                    if (key.Length == 0)
                        throw new ArgumentException("'key' is empty string.", "key");

                    #endregion
                    return (res = OnGetResource(key)) != null;
                }
                catch (Exception e)
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Retreives the resource value with the specified key.
        /// </summary>
        /// <param name="key">The key of resource. the name is case-sensitive.</param>
        /// <param name="value">The resource value. when an error occurred, set null</param>
        /// <returns>
        /// If the resource was sucessfully retrieved from the specified key, returns true.
        /// otherwise, returns false.
        /// </returns>
        public bool TryGetResource<T>(string key, out T res)
        {
            lock (_lock)
            {
                res = default(T);

                try
                {
                    #region Check parameters

                    if (key == null)
                        throw new ArgumentNullException("key", "'key' is null.");

                    if (key.Length == 0)
                        throw new ArgumentException("'key' is empty string.", "key");

                    #endregion
                    return (res = (T)OnGetResource(key)) != null;
                }
                catch (Exception e)
                {
                    return false;
                }
            }
        }
        #endregion

        #endregion

        #region Protected Methods

        /// <summary>
        /// Gets a value indicating the number of resource items within this resource dictionary.
        /// </summary>
        /// <returns>
        /// A <see cref="System.Int32"/> value that indicates the number of resource items within this resource dictionary.
        /// </returns>
        protected abstract int OnGetResourceCount();

        /// <summary>
        /// Gets the resource value with the specified key.
        /// </summary>
        /// <param name="key">The key of resource. the name is case-sensitive.</param>
        /// <returns>A object value that indicates the resource.</returns>
        protected abstract object OnGetResource(string key);

        /// <summary>
        /// Gets inner resource dictionary list.
        /// The virtual method can override to extend specific resource type.
        /// </summary>
        /// <returns>
        /// An array value of <see cref="WpfApplicationFramework.Service.Application.IResourceDictionary"/>,
        /// and if there is no inner dictionaries, return zero-length of resource dictionary array.
        /// Otherwise return inner resource dictionaries.
        /// </returns>
        /// <seealso cref="XmlResourceDictionary"/>
        protected virtual IResourceDictionary[] OnGetInnerDictionaries()
        {
            return new IResourceDictionary[0];
        }

        #endregion
    }
}
