using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.ComponentModel;
using WpfApplicationFramework.Service;
using WpfApplicationFramework.Service.Application;
using WpfApplicationFramework.Helper;

namespace WpfApplicationFramework.Model
{
    /// <summary>
    /// Provide the base class implement when define all model object.
    /// </summary>
    public abstract class ModelBase : NotificationObject, IDisposable, IModel
    {
        #region Members.
        private readonly ModelPropertyCollection _properties; // model properties are collected at construction time.
        private bool _throwOnInvalidPropertyName; // false; throw on invalid property name when this value is true and code debugged.
        private bool _disposed; // true after the object was disposed.
        protected object _lockObj = new object(); // thread protect lock object.
        #endregion
        #region Construction.
        /// <summary>
        /// Constructor.
        /// </summary>
        public ModelBase() : base( DispatcherHelper.GetDefaultDispatcher() )
        {
            _properties = new ModelPropertyCollection(this);

            // Add get/set properties.
            AddProperties(_properties, this.GetType()); // Append properties marked with the ModelPropertyAttribute

            // Add settings proeprties.
            AddProperties( _properties, this.GetType().GetInterfaces() ); // Append properties marked with the ModelPropertyAttribute

            // register to application.
            RegisterModel();
        }
        #endregion
        /// <summary>
        /// This function will call all PropertyChanged event handlers.
        /// </summary>
        /// <param name="sender">this pointer.</param>
        /// <param name="e">PropertyChangedEventArgs</param>
        protected override void OnPropertyChanged( object sender, PropertyChangedEventArgs e )
        {
            try
            {
                lock (_lockObj)
                {
                    ThrowExceptionIfDisposed(MethodBase.GetCurrentMethod());
                    base.OnPropertyChanged(sender, e);
                }
            }
            catch(ModelException) 
            {
                // prevent cyclically throw.
                throw;
            }
            catch( Exception ex )
            {
                throw new ModelException( ex.Message, MethodBase.GetCurrentMethod(), ex );
            }
        }
        #region Implementation of IDisposable.
        /// <summary>
        /// Dispose.
        /// </summary>
        public void Dispose()
        {
            lock (_lockObj)
            {
                Dispose(true);
            }
            GC.SuppressFinalize(this);
        }
        #endregion
        #region Overrides.
        /// <summary>
        /// Dispose.
        /// </summary>
        /// <param name="disposing">This value equals to true when should dispose managed resources.</param>
        protected void Dispose(Boolean disposing)
        {
            if (!_disposed)
            {
                OnDispose(disposing);         
                _disposed = true;
            }
        }
        /// <summary>
        /// Dispose.
        /// </summary>
        /// <param name="disposing">This value equals to true when should dispose managed resources.</param>
        protected virtual void OnDispose(Boolean disposing)
        {
            if (disposing)
            {
                OnDisposeManagedResource();
                UnregisterModel();
            }
        }
        /// <summary>
        /// To dispose managed resources.
        /// </summary>
        protected virtual void OnDisposeManagedResource()
        {
            // Dispose your managed resources here!
        }
        /// <summary>
        /// Check if this ModelBase is Disposed.
        /// </summary>
        protected void ThrowExceptionIfDisposed()
        {
            if (_disposed)
            {
                throw new ModelException("This object was disposed.", new ObjectDisposedException(GetType().FullName));
            }
        }
        /// <summary>
        /// Check if this ModelBase is Disposed.
        /// </summary>
        /// <param name="methodBase">MethodBase which host the throw code.</param>
        protected void ThrowExceptionIfDisposed(MethodBase methodBase)
        {
            if (_disposed)
            {
                throw new ModelException("This object was disposed.", methodBase, new ObjectDisposedException(GetType().FullName));
            }
        }
        #endregion
        #region Propertyd.
        /// <summary>
        /// The model name of this object which attached ModelAttribute.
        /// </summary>
        [ModelProperty("Name")]
        public string Name
        {
            get
            {
                var name = string.Empty;
                var attrs = this.GetType().GetCustomAttributes(typeof(ModelAttribute), false);
                if (attrs != null && attrs.Length > 0)
                {
                    name = (attrs[0] as ModelAttribute).Name;
                }
                return name;
            }
        }
        /// <summary>
        /// Gets the ModelPropertyCollection for this object.
        /// </summary>
        [ModelProperty("Properties")]
        public ModelPropertyCollection Properties
        {
            get { return _properties; }
        }
        #endregion
        /// <summary>
        /// This function raise the PropertyChanged event for the specified property.
        /// </summary>
        /// <param name="propName">Name of the property.</param>
        /// <param name="translate">A value that indicates whether to translate the property name.</param>
        public void RaisePropertyChanged(string propName, bool translate)
        {
            if (translate)
                RaisePropertyChanged(GetActualPropertyName(propName));
            else
                RaisePropertyChanged(propName);
        }
        /// <summary>
        /// Gets the actual property name that mapped to the specified name.
        /// </summary>
        /// <param name="propName">Name of the property.</param>
        public string GetActualPropertyName(string propName)
        {
            ModelProperty prop = null;
            if (_properties.TryGet(propName, out prop))
            {
                propName = prop.ActualName;
            }
            return propName;
        }
        #region Private funcs.
        /// <summary>
        /// Register model to application.
        /// </summary>
        private bool RegisterModel()
        {
            // verify.
            var attrs = this.GetType().GetCustomAttributes(typeof(ModelAttribute), false);
            if (attrs == null || attrs.Length == 0 || (attrs[0] as ModelAttribute).AutoRegister == false)
            {
                return false;
            }
            // register.
            var appSvc = ServiceProvider.Default.GetService<IApplicationService>(typeof(IApplicationService));
            if (appSvc != null)
            {
                appSvc.Models.Add(this);
                return true;
            }
            return false;
        }
        /// <summary>
        /// Unregister model from application.
        /// </summary>
        private bool UnregisterModel()
        {
            var appSvc = ServiceProvider.Default.GetService<IApplicationService>(typeof(IApplicationService));
            if (appSvc == null)
            {
                return false;
            }
            return appSvc.Models.Remove(this);
        }
        /// <summary>
        /// Add properties marked with ModelPropertyAttribute.
        /// </summary>
        /// <param name="collection">ModelPropertyCollection.></param>
        /// <param name="type">Type</param>
        /// <returns>Return how many properties are added to the property collection.</returns>
        private int AddProperties(ModelPropertyCollection collection, Type type)
        {
            var properties = type.GetProperties();
            var nAddedProperties = 0;
            foreach (var property in properties)
            {
                try
                {
                    var attr = Attribute.GetCustomAttribute(property, typeof(ModelPropertyAttribute));
                    if (attr != null)
                    {
                        var name = (attr as ModelPropertyAttribute).Name;
                        if (string.IsNullOrEmpty(name))
                        {
                            name = property.Name;
                        }
                        if (!collection.Contains(name))
                        {
                            collection.Add(new ModelProperty(this, property, name));
                            nAddedProperties++;
                        }
                    }
                }
                catch (Exception ex)
                {
                    Trace.TraceError("Failed to add model property '{0}' of type '{1}': {2}", property.Name, type.FullName, ex);
                }
            }

            return nAddedProperties;
        }
        /// <summary>
        /// Add properties marked with ModelPropertyAttribute.
        /// </summary>
        /// <param name="collection">ModelPropertyCollection.</param>
        /// <param name="types">Types.</param>
        /// <returns>Return how many properties are added to the property collection.</returns>
        private int AddProperties(ModelPropertyCollection collection, Type[] types)
        {
            var nAddedProperties = 0;
            foreach (var type in types)
            {
                nAddedProperties += AddProperties(collection, type);
            }
            return nAddedProperties;
        }
        #endregion
        #region Model debug.
        /// <summary>
        /// 仅供调试：是否开启属性名称检查指令，开启的情况下，使用错误的属性名称会抛出异常。
        /// </summary>
        [Conditional("DEBUG")]
        [DebuggerStepThrough]
        public void EnableThrowOnInvalidPropertyName(bool enable)
        {
            lock (_lockObj)
            {
                _throwOnInvalidPropertyName = enable;
            }
        }
        /// <summary>
        /// 仅供调试：检查属性名称是否可用，开启属性名称检查指令的情况下，不可用的属性名称会抛出异常。
        /// </summary>
        /// <param name="propName">Name of the property.</param>
        [Conditional("DEBUG")]
        [DebuggerStepThrough]
        public void VerifyPropertyName(string propName)
        {
            String msg = "";
            if (propName == null)
            {
                msg = "Property name is null.";
                if (_throwOnInvalidPropertyName)
                {
                    throw new ModelException(msg, new ArgumentNullException(msg));
                }
                return;
            }
            if (propName.Length == 0)
            {
                msg = "Property name is empty.";
                if (_throwOnInvalidPropertyName)
                {
                    throw new ModelException(msg, new ArgumentException(msg));
                }
            }

            if (!_properties.Contains(propName))
            {
                msg = "Invalid property name: " + propName;
                if (_throwOnInvalidPropertyName)
                {
                    throw new ModelException(msg, new ArgumentException(msg));
                }
            }
        }
        #endregion
    }
}
