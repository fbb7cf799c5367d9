/*
 * Supplies the abstract base for view models. Construction binds the object to the default
 * dispatcher and creates a messenger. When the concrete type's ViewModelAttribute asks for it,
 * construction also adds the instance to the application service's ViewModels list, and disposal
 * removes it again. Marked properties and ICommand properties are found by reflection on first
 * access to Properties or Commands, then cached; these collections back name translation and the
 * debug-only name checks. Disposal runs once through Dispose(bool) and OnDispose, after which
 * property-change notification throws; FinalizableViewModelBase adds a finalizer and an
 * unmanaged-cleanup hook to the same path.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using WpfApplicationFramework.Event;
using WpfApplicationFramework.Helper;
using WpfApplicationFramework.Messaging;
using WpfApplicationFramework.Service;
using WpfApplicationFramework.Service.Application;


namespace WpfApplicationFramework.View
{
/// <summary>
/// Base class for a view model.
/// </summary>
public abstract class ViewModelBase :
    NotificationObject,
    IDisposable,
    IViewModel,
    IWeakEventListenerCollection
{
    #region Member Variables

    /// <summary>
    /// Explicit name set by a derived class; while it is null, Name falls back to the
    /// ViewModelAttribute name and reads the attribute again on every call.
    /// </summary>
    string _name;
    IViewModel _parent;
    InteractionMessenger _messenger;
    /// <summary>
    /// Built once in the constructor; Messenger starts out pointing at it, and a derived class may
    /// swap Messenger while DefaultMessenger keeps returning this instance.
    /// </summary>
    readonly InteractionMessenger _defaultMessenger;
    /// <summary>
    /// Both collections stay null until first read of Properties or Commands, then are reused for
    /// the object's lifetime.
    /// </summary>
    ViewModelPropertyCollection _properties;
    ViewModelCommandCollection _commands;
    /// <summary>
    /// Only the DEBUG-conditional Enable methods set these flags, so they stay false unless a debug
    /// build turns them on.
    /// </summary>
    bool _throwOnInvalidPropertyName;
    bool _throwOnInvalidCommandName;
    /// <summary>
    /// Holds the application service weakly so this view model does not keep it alive; AppService
    /// fetches it again once the target has been collected.
    /// </summary>
    WeakReference _appService;

    WeakEventListenerCollection _listeners;
    /// <summary>
    /// Set once by Dispose(bool); it stops OnDispose from running twice and makes OnPropertyChanged
    /// throw afterwards.
    /// </summary>
    bool _disposed;

    #endregion


    #region Constructors

    protected ViewModelBase() :
        this(null)
    {}


    /// <summary>
    /// The messenger is built on the same Dispatcher the base class received. Registration runs
    /// last but still inside the base constructor, so a derived constructor's body has not run yet
    /// when the instance enters the service's list.
    /// </summary>
    protected ViewModelBase(IViewModel parent) :
        base(DispatcherHelper.GetDefaultDispatcher())
    {
        _parent           = parent;
        _defaultMessenger = new InteractionMessenger(Dispatcher);
        _messenger        = _defaultMessenger;

        _listeners = new WeakEventListenerCollection();

        // register the view model
        RegisterViewModel();
    }

    #endregion


    #region Methods

    /// <summary>
    /// A ViewModelException, such as the one from the disposed check, passes through unchanged. Any
    /// other failure, including one thrown by a change handler, is wrapped in a ViewModelException
    /// that records this method.
    /// </summary>
    protected override void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        try
        {
            ThrowExceptionIfDisposed(MethodBase.GetCurrentMethod());
            base.OnPropertyChanged(sender, e);
        }
        catch (ViewModelException)
        {
            throw;
        }
        catch (Exception ex)
        {
            throw new ViewModelException(ex.Message, MethodBase.GetCurrentMethod(), ex);
        }
    }

    #region IDisposable

    /// <summary>
    /// SuppressFinalize keeps the finalizer of FinalizableViewModelBase from running after an
    /// explicit dispose.
    /// </summary>
    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }


    /// <summary>
    /// OnDispose runs at most once, and a second call from Dispose or the finalizer does nothing.
    /// _disposed is set only after OnDispose returns, so if OnDispose throws, the object stays
    /// undisposed and a later call runs it again.
    /// </summary>
    protected void Dispose(bool disposing)
    {
        if (!_disposed)
        {
            OnDispose(disposing);
            _disposed = true;
        }
    }


    /// <summary>
    /// On the finalizer path (disposing false), neither managed cleanup nor unregistration runs.
    /// When disposing, OnDisposeManagedResource runs before the view model is removed from the
    /// service.
    /// </summary>
    protected virtual void OnDispose(bool disposing)
    {
        if (disposing)
        {
            OnDisposeManagedResource();

            UnregisterViewModel();
        }
    }


    /// <summary>
    /// Override to release managed objects; it is reached only through an explicit Dispose call.
    /// </summary>
    protected virtual void OnDisposeManagedResource()
    {}


    /// <summary>
    /// Both overloads throw a ViewModelException wrapping an ObjectDisposedException named after
    /// the runtime type; the MethodBase overload also records the calling method.
    /// </summary>
    protected void ThrowExceptionIfDisposed()
    {
        if (_disposed)
        {
            throw new ViewModelException("This object was disposed.",
                                         new ObjectDisposedException(GetType().FullName));
        }
    }


    protected void ThrowExceptionIfDisposed(MethodBase methodBase)
    {
        if (_disposed)
        {
            throw new ViewModelException("This object was disposed.",
                                         methodBase,
                                         new ObjectDisposedException(GetType().FullName));
        }
    }

    #endregion

    #endregion


    #region Properties

    /// <summary>
    /// An explicit value from the setter wins. Otherwise the ViewModelAttribute declared on the
    /// concrete type supplies the name, and with neither the result is null.
    /// </summary>
    public string Name
    {
        get
        {
            string name = _name;
            if (name == null)
            {
                // get name
                var attrs = GetType().GetCustomAttributes(typeof(ViewModelAttribute), false);
                if (attrs != null  &&  attrs.Length > 0)
                {
                    name = ((ViewModelAttribute) attrs[0]).Name;
                }
            }
            return name;
        }

        protected set
        {
            _name = value;
        }
    }


    public IViewModel Parent
    {
        get
        {
            return _parent;
        }

        protected set
        {
            _parent = value;
        }
    }


    public InteractionMessenger Messenger
    {
        get
        {
            return _messenger;
        }

        protected set
        {
            _messenger = value;
        }
    }


    /// <summary>
    /// 對話程式
    /// </summary>
    public InteractionMessenger DefaultMessenger
    {
        get
        {
            return _defaultMessenger;
        }
    }


    /// <summary>
    /// 取得此 ViewModel 之所有屬性
    /// </summary>
    public ViewModelPropertyCollection Properties
    {
        get
        {
            if (_properties == null)
            {
                // this code is executed only once.  the first time
                // the Properties property is called.
                _properties = new ViewModelPropertyCollection(this);
                // The concrete type is scanned before its interfaces, and later duplicates are
                // skipped. A class property therefore wins over an interface property with the
                // same actual name.
                AddProperties(_properties, GetType());
                AddProperties(_properties, GetType().GetInterfaces());
            }

            return _properties;
        }
    }


    /// <summary>
    /// 取得此 ViewModel 之所有命令
    /// </summary>
    public ViewModelCommandCollection Commands
    {
        get
        {
            if (_commands == null)
            {
                // this code is executed only once.  the first time
                // the Commands property is called.
                _commands = new ViewModelCommandCollection(this);
                // The same class-first order applies, so class commands shadow interface commands
                // of the same actual name.
                AddCommands(_commands, GetType());
                AddCommands(_commands, GetType().GetInterfaces());
            }

            return _commands;
        }
    }


    public WeakEventListenerCollection Listeners
    {
        get
        {
            return _listeners;
        }
    }


    /// <summary> 
    /// 取得應用程式主視窗
    /// </summary> 
    public Window MainWindow
    {
        get
        {
            // Returns null when no WPF Application is running in this AppDomain.
            if (System.Windows.Application.Current != null)
            {
                return System.Windows.Application.Current.MainWindow;
            }
            return null;
        }
    }


    /// <summary>
    /// 取得正在執行的應用程式服務
    /// </summary>
    protected IApplicationService AppService
    {
        get
        {
            IApplicationService service = null;
            // The first use fetches the service from ServiceProvider.Default and caches it weakly.
            // Later uses read the weak target and fetch again only if it was collected. If the
            // provider returns null, nothing is cached and the next call asks again.
            if (_appService == null)
            {
                service = ServiceProvider.Default.GetService<IApplicationService>(typeof(IApplicationService));
                if (service != null)
                {
                    _appService = new WeakReference(service);
                }
            }
            else
            {
                // get old service object
                service = _appService.Target as IApplicationService;
                if (service == null)
                {
                    // old service object was recycled;  get new one
                    service = ServiceProvider.Default.GetService<IApplicationService>(typeof(IApplicationService));
                    if (service != null)
                    {
                        _appService.Target = service;
                    }
                }
            }
            return service;
        }
    }

    #endregion


    #region Notify Property Changed

    /// <summary>
    /// With translate true, the name is first mapped through Properties; with false, it is raised
    /// exactly as given.
    /// </summary>
    public void RaisePropertyChanged(string propName, bool translate)
    {
        if (translate)
        {
            RaisePropertyChanged(GetActualPropertyName(propName));
        }
        else
        {
            RaisePropertyChanged(propName);
        }
    }


    /// <summary>
    /// Reading Properties here triggers the reflection scan on first use. A name that Properties
    /// does not know is returned unchanged.
    /// </summary>
    public string GetActualPropertyName(string propName)
    {
        ViewModelProperty prop;
        if (Properties.TryGet(propName, out prop))
        {
            propName = prop.ActualName;
        }
        return propName;
    }

    #endregion


    #region View Model

    /// <summary>
    /// Returns false without contacting the service unless the concrete type carries a
    /// ViewModelAttribute with AutoRegister set. It also returns false when no IApplicationService
    /// is registered.
    /// </summary>
    bool RegisterViewModel()
    {
        // auto register view model?
        var attrs = GetType().GetCustomAttributes(typeof(ViewModelAttribute), false);
        if (attrs == null  ||
            attrs.Length == 0  ||
            !((ViewModelAttribute) attrs[0]).AutoRegister)
        {
            return false;
        }

        IApplicationService service =
            ServiceProvider.Default.GetService<IApplicationService>(typeof(IApplicationService));
        if (service != null)
        {
            service.ViewModels.Add(this);
            return true;
        }
        return false;
    }


    /// <summary>
    /// Runs for every disposed view model, registered or not. The result is true only if the
    /// service exists and its list held this instance.
    /// </summary>
    bool UnregisterViewModel()
    {
        IApplicationService service =
            ServiceProvider.Default.GetService<IApplicationService>(typeof(IApplicationService));
        return service != null  &&  service.ViewModels.Remove(this);
    }

    #endregion


    #region Get Properties

    /// <summary>
    /// Only properties that carry ViewModelPropertyAttribute and are not typed ICommand are added.
    /// An empty or null attribute Name falls back to the property name, and that actual name
    /// decides duplicates. For example, property Title with Name "Caption" is keyed "Caption", so a
    /// later property also named "Caption" is skipped and not counted. Returns how many were added.
    /// </summary>
    int AddProperties(ViewModelPropertyCollection collection, Type type)
    {
        var props = type.GetProperties();
        int num = 0;

        foreach (var prop in props)
        {
            if (prop.PropertyType == typeof(ICommand))
            {
                continue;       // skip a ICommand property
            }

            object attr = Attribute.GetCustomAttribute(prop, typeof(ViewModelPropertyAttribute));
            if (attr != null)
            {
                var actualPropName = ((ViewModelPropertyAttribute) attr).Name;
                if (actualPropName == null  ||  actualPropName.Length == 0)
                {
                    actualPropName = prop.Name;
                }

                if (!collection.Contains(actualPropName))
                {
                    collection.Add(new ViewModelProperty(this, prop, actualPropName));
                    ++num;
                }
            }
        }
        return num;
    }


    /// <summary>
    /// Sums the counts over all interfaces, so an interface property whose actual name the class
    /// already supplied adds nothing.
    /// </summary>
    int AddProperties(ViewModelPropertyCollection collection, Type[] types)
    {
        int num = 0;
        foreach (var type in types)
        {
            num += AddProperties(collection, type);
        }
        return num;
    }


    /// <summary>
    /// Mirrors AddProperties for commands. The test is exact type equality with ICommand, so a
    /// property declared as a concrete command class lands in Properties instead.
    /// </summary>
    int AddCommands(ViewModelCommandCollection collection, Type type)
    {
        var props = type.GetProperties();
        int num = 0;

        foreach (var prop in props)
        {
            if (prop.PropertyType != typeof(ICommand))
            {
                continue;       // skip non-ICommand properties
            }

            object attr = Attribute.GetCustomAttribute(prop, typeof(ViewModelPropertyAttribute));
            if (attr != null)
            {
                var actualPropName = ((ViewModelPropertyAttribute) attr).Name;
                if (actualPropName == null  ||  actualPropName.Length == 0)
                {
                    actualPropName = prop.Name;
                }

                if (!collection.Contains(actualPropName))
                {
                    collection.Add(new ViewModelCommand(this, prop, actualPropName));
                    ++num;
                }
            }
        }
        return num;
    }


    int AddCommands(ViewModelCommandCollection collection, Type[] types)
    {
        int num = 0;
        foreach (var type in types)
        {
            num += AddCommands(collection, type);
        }
        return num;
    }

    #endregion


    #region Interface

    /// <summary>
    /// Returns null when no application service is registered; otherwise the lookup by name is left
    /// to the service.
    /// </summary>
    protected T GetViewModel<T>(string name) where T : class, IViewModel
    {
        IApplicationService service =
            ServiceProvider.Default.GetService<IApplicationService>(typeof(IApplicationService));
        if (service == null)
        {
            return null;
        }
        return service.GetViewModel<T>(name);
    }

    #endregion


    #region Verification

    /// <summary>
    /// Conditional("DEBUG") drops calls to these methods and to the Verify methods unless the
    /// calling code defines DEBUG.
    /// </summary>
    [Conditional("DEBUG")]
    [DebuggerStepThrough]
    public void EnableThrowOnInvalidPropertyName(bool enable)
    {
        _throwOnInvalidPropertyName = enable;
    }


    [Conditional("DEBUG")]
    [DebuggerStepThrough]
    public void EnableThrowOnInvalidCommandName(bool enable)
    {
        _throwOnInvalidCommandName = enable;
    }


    /// <summary>
    /// Warns t he developer if this object does not have
    /// a public property with the specified name. This  
    /// method does not exist in a Release build.
    /// </summary>
    [DebuggerStepThrough]
    [Conditional("DEBUG")]
    public void VerifyPropertyName(string propName)
    {
        // Verify that the property name matches a real,  
        // public, instance property on this object.
        string message;

        // Without the throw flag, each check only builds a message. With it, a failing check
        // throws a ViewModelException wrapping an ArgumentNullException or ArgumentException.
        if (propName == null)
        {
            message = "Property name is null.";
            if (_throwOnInvalidPropertyName)
            {
                throw new ViewModelException(message, new ArgumentNullException(message));
            }
            return;
        }

        if (propName.Length == 0)
        {
            message = "Property name is empty.";
            if (_throwOnInvalidPropertyName)
            {
                throw new ViewModelException(message, new ArgumentException(message));
            }
        }

        // The check runs against the discovered Properties collection, so only marked,
        // non-ICommand properties pass, not every public property.
        if (!Properties.Contains(propName))
        {
            message = "Invalid property name: " + propName;
            if (_throwOnInvalidPropertyName)
            {
                throw new ViewModelException(message, new ArgumentException(message));
            }
        }
    }


    [DebuggerStepThrough]
    [Conditional("DEBUG")]
    public void VerifyCommandName(string cmdName)
    {
        // Verify that the property name matches a real,
        // public, instance property on this object.
        string message;

        if (cmdName == null)
        {
            message = "Command name is null.";
            if (_throwOnInvalidCommandName)
            {
                throw new ViewModelException(message, new ArgumentNullException(message));
            }
            return;
        }

        if (cmdName.Length == 0)
        {
            message = "Command name is empty.";
            if (_throwOnInvalidCommandName)
            {
                throw new ViewModelException(message, new ArgumentException(message));
            }
        }

        // Only ICommand properties marked with ViewModelPropertyAttribute count as valid command
        // names here.
        if (!Commands.Contains(cmdName))
        {
            message = "Invalid command name: " + cmdName;
            if (_throwOnInvalidCommandName)
            {
                throw new ViewModelException(message, new ArgumentException(message));
            }
        }
    }

    #endregion
}



/// <seealso cref="http://msdn.microsoft.com/en-us/library/stfy7tfc.aspx"/>
public abstract class FinalizableViewModelBase :
    ViewModelBase
{
    #region Constructors

    public FinalizableViewModelBase()
    {}


    public FinalizableViewModelBase(IViewModel parent) :
        base(parent)
    {}

    #endregion


    #region Methods

    /// <summary>
    /// Runs only if Dispose was never called. Passing false skips managed cleanup and
    /// unregistration but still reaches OnDisposeUnmanagedResource.
    /// </summary>
    ~FinalizableViewModelBase()
    {
        Dispose(false);
    }


    /// <summary>
    /// Sealed, so subclasses extend cleanup through the two hooks instead. Unmanaged release runs
    /// after managed cleanup on both the Dispose and finalizer paths.
    /// </summary>
    sealed protected override void OnDispose(bool disposing)
    {
        base.OnDispose(disposing);

        OnDisposeUnmanagedResource();
    }


    /// <summary>
    /// Override to free unmanaged resources. It may run on the finalizer thread, so it should not
    /// rely on other managed objects.
    /// </summary>
    protected virtual void OnDisposeUnmanagedResource()
    {}

    #endregion
}

}   // namespace
