/*
 * Base for resource dictionaries that look values up by string key. Subclasses supply the count,
 * single-key lookup and any child dictionaries through the On methods. An instance either stands
 * alone with its own Source, Namespace, KeySuffix and LocaleID, or is built with an owner and an
 * id; then those values come from the owner and their setters throw. Each property and lookup
 * method runs under one per-instance lock, so the On methods are called while that lock is held.
 * The lookups differ in failure handling: the indexer and Contains throw
 * ApplicationServiceException, while GetResource and TryGetResource return null, default or false.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace WpfApplicationFramework.Service.Application
{
    abstract class ResourceDictionaryBase : IResourceDictionary
    {
        /// <summary>
        /// Being readonly, _owner is set only by the delegating constructor. When it is non-null,
        /// the getters ignore _source, _namespace, _keySuffix and _localeID.
        /// </summary>
        protected readonly ResourceDictionary _owner = null;

        protected string _id = string.Empty;
        protected string _source = string.Empty;
        protected string _namespace = string.Empty;

        // 親がいる場合には無効ないはずのプロパティ
        protected string _keySuffix;
        protected int? _localeID;
        protected object _lock = new object();        

        // 初期化用コンストラクタ
        public ResourceDictionaryBase() { }

        // 委譲用コンストラクタ
        protected ResourceDictionaryBase(ResourceDictionary owner, string id)
        {
            _owner = owner;
            _id = id;
        }

        public int Count
        {
            get 
            {
                lock (_lock)
                {
                    return this.OnGetResourceCount();
                }
            }
        }

        public object this[string key]
        {
            get 
            {
                lock (_lock)
                {
                    try
                    {
                        // Argument and missing-key errors thrown here are wrapped by the catch
                        // below into an ApplicationServiceException carrying the message, current
                        // method and original exception. An ApplicationServiceException from
                        // OnGetResource passes through unwrapped.
                        if (key == null)
                            throw new ArgumentNullException("key", "'key' is null.");
                        if (key.Length == 0)
                            throw new ArgumentException("'key' is empty string.", "key");
                        object item = this.OnGetResource(key);
                        // A null result from OnGetResource means the key is absent, so a resource
                        // stored as null cannot be returned through the indexer.
                        if (item == null)
                            throw new KeyNotFoundException(string.Format("Not found resource key. >> {0}", key));
                        return item;
                    }
                    catch (ApplicationServiceException)
                    {
                        throw;
                    }
                    catch (Exception ex)
                    {
                        throw new ApplicationServiceException(ex.Message, MethodBase.GetCurrentMethod(), ex);
                    }
                }
            }
        }

        public string Source
        {
            get 
            {
                lock (_lock)
                {
                    // The derived source joins the owner's Source and this id with Path.Combine,
                    // so "Resources" and "Strings" give "Resources\Strings". The owner is read
                    // while this instance's lock is held.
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
                    // Once owned, writing any of the four settings throws, with the
                    // InvalidOperationException kept as the inner exception of an
                    // ApplicationServiceException.
                    if (_owner != null)
                    {
                        InvalidOperationException e = new InvalidOperationException("It is not possible to set it because it has already been owned.");
                        throw new ApplicationServiceException(e.Message, MethodBase.GetCurrentMethod(), e);
                    }
                    _source = value;
                }
            }
        }

        public string Namespace
        {
            get 
            {
                lock (_lock)
                {
                    // An owner namespace "App.Res" with id "Strings" gives "App.Res.Strings", and
                    // a null owner namespace gives ".Strings".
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
                        InvalidOperationException e = new InvalidOperationException("It is not possible to set it because it has already been owned.");
                        throw new ApplicationServiceException(e.Message, MethodBase.GetCurrentMethod(), e);
                    }
                    _namespace = value;
                }
            }
        }
        public string KeySuffix
        {
            get 
            {
                lock (_lock)
                {
                    // KeySuffix comes from the owner unchanged; unlike Source and Namespace, the
                    // id plays no part.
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
                        InvalidOperationException e = new InvalidOperationException("It is not possible to set it because it has already been owned.");
                        throw new ApplicationServiceException(e.Message, MethodBase.GetCurrentMethod(), e);
                    }
                    _keySuffix = value;
                }
            }
        }
        public int? LocaleID
        {
            get 
            {
                lock (_lock)
                {
                    // Reads the owner's _localeID field directly, not its LocaleID property.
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
                        InvalidOperationException e = new InvalidOperationException("It is not possible to set it because it has already been owned.");
                        throw new ApplicationServiceException(e.Message,MethodBase.GetCurrentMethod(), e);
                    }
                    _localeID = value;
                }
            }
        }

        public IResourceDictionary[] InnerDictionaries
        {
            get 
            {
                lock (_lock)
                {
                    return this.OnGetInnerDictionaries();
                }
            }
        }

        public bool Contains(string key)
        {
            lock (_lock)
            {
                try
                {
                    if (key == null)
                        throw new ArgumentNullException("key", "'key' is null.");
                    if (key.Length == 0)
                        throw new ArgumentException("'key' is empty string.", "key");
                    // Uses the same argument checks and wrapping as the indexer, and a key whose
                    // resource is null counts as absent.
                    return this.OnGetResource(key) != null;
                }
                catch (ApplicationServiceException)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    throw new ApplicationServiceException(ex.Message, MethodBase.GetCurrentMethod(), ex);
                }
            }
        }

        public object GetResource(string key)
        {
            object res;
            lock (_lock)
            {
                try
                {
                    if (key == null)
                        throw new ArgumentNullException("key", "'key' is null.");
                    if (key.Length == 0)
                        throw new ArgumentException("'key' is empty string.", "key");
                    // Any failure, including a null or empty key or an exception from
                    // OnGetResource, returns null. Null therefore cannot tell a missing key from
                    // an error.
                    res = this.OnGetResource(key);
                }
                catch (Exception)
                {
                    res = null;
                }
            }
            return res;
        }

        public T GetResource<T>(string key)
        {
            T res;
            lock (_lock)
            {
                try
                {
                    if (key == null)
                        throw new ArgumentNullException("key", "'key' is null.");
                    if (key.Length == 0)
                        throw new ArgumentException("'key' is empty string.", "key");
                    // A stored value that cannot be cast to T throws, and that is caught to give
                    // default(T). For a value type T, a missing key returns null, which also
                    // throws on unboxing and gives default(T).
                    res = (T)this.OnGetResource(key);
                }
                catch (Exception)
                {
                    res = default(T);
                }
            }
            return res;
        }

        public bool TryGetResource(string key, out object res)
        {
            bool flag;
            lock (_lock)
            {
                // Resetting res before the try assigns it on every path, including failures.
                res = null;
                try
                {
                    if (key == null)
                        throw new ArgumentNullException("key", "'key' is null.");
                    if (key.Length == 0)
                        throw new ArgumentException("'key' is empty string.", "key");

                    flag = (res = this.OnGetResource(key)) != null;
                }
                catch (Exception)
                {
                    flag = false;
                }
            }
            return flag;
        }

        public bool TryGetResource<T>(string key, out T res)
        {
            bool flag;
            lock (_lock)
            {
                res = default(T);
                try
                {
                    if (key == null)
                        throw new ArgumentNullException("key", "'key' is null.");
                    if (key.Length == 0)
                        throw new ArgumentException("'key' is empty string.", "key");

                    // On a failed cast, res keeps the default set above. For a value type T, a
                    // found value such as 0 still returns true because its boxed form is non-null.
                    flag = (object)(res = (T)this.OnGetResource(key)) != null;
                }
                catch (Exception)
                {
                    flag = false;
                }
            }
            return flag;
        }

        protected abstract int OnGetResourceCount();

        protected abstract object OnGetResource(string key);

        /// <summary>
        /// Dictionaries without children get a new empty array on each call.
        /// </summary>
        protected virtual IResourceDictionary[] OnGetInnerDictionaries()
        {
            return new IResourceDictionary[0];
        }
    }    
}
