/*
 * UserControl base that implements IView. The constructor wires Loaded and Unloaded to virtual
 * hooks for derived controls. If the concrete class carries a ViewAttribute with AutoRegister set,
 * the constructor also adds the control to the application service's view collection. ViewName is
 * read from the same attribute. The application service is looked up from ServiceProvider.Default
 * on every use and may be absent.
 */
namespace WpfApplicationFramework.View
{
    using System;
    using System.Collections.Generic;
    using System.Reflection;
    using System.Security.Permissions;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Interop;
    using System.Windows.Media.TextFormatting;
    using System.Windows.Threading;
    using WpfApplicationFramework.Service;
    using WpfApplicationFramework.Service.Application;
    using WpfApplicationFramework.View.Helper;

    /// <summary>
    /// Represents the control class that implements the IView.
    /// </summary>
    /// <CreateDate>2009/08/01</CreateDate>
    public class ViewControlBase : UserControl, IView
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="ViewControlBase"/> class.
        /// </summary>
        /// <CreateDate>2009/08/01</CreateDate>
        public ViewControlBase()
        {
            SetEventHandler();

            RegisterView();
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Gets the view name.
        /// </summary>
        public string ViewName
        {
            get
            {
                var name = string.Empty;
                // Passing false for inherit means only a ViewAttribute declared on the concrete
                // class counts; a subclass without its own attribute gets an empty name.
                var atts = this.GetType().GetCustomAttributes(typeof(ViewAttribute), false);
                if (atts != null && atts.Length > 0)
                {
                    name = (atts[0] as ViewAttribute).Name;
                }
                // An empty name cannot be looked up by name, because ViewCollection.TryGet rejects
                // empty names.
                return name;
            }
        }

        public IntPtr GetWindowHandle()
        {
            var win = new Win32Window(this);
            return win.Handle;
        }

        #endregion

        #region Protected methods

        protected virtual void OnLoaded(object sender, RoutedEventArgs e)
        {
        }

        protected virtual void OnUnloaded(object sender, RoutedEventArgs e)
        {
        }

        protected IApplicationService AppService
        {
            get
            {
                // Looked up afresh on each access, so it can be null when no application service
                // is registered.
                var serv = ServiceProvider.Default.GetService<IApplicationService>(typeof(IApplicationService));
                return serv;
            }
        }

        #endregion

        #region Private methods

        private void SetEventHandler()
        {
            this.Loaded += (sender, e) =>
            {
                OnLoaded(sender, e);
            };
            this.Unloaded += (sender, e) =>
            {
                OnUnloaded(sender, e);
            };
        }

        private void RegisterView()
        {
            var atts = this.GetType().GetCustomAttributes(typeof(ViewAttribute), false);
            // Controls without a ViewAttribute are never registered.
            if (atts == null || atts.Length == 0)
                return;
            if (!(atts[0] as ViewAttribute).AutoRegister)
                return;

            var serv = ServiceProvider.Default.GetService<IApplicationService>(typeof(IApplicationService));
            if (serv != null)
            {
                // The collection ignores a duplicate Add and holds only a weak reference, so
                // registering does not keep the control alive.
                serv.Views.Add(this);
            }
        }

        private void UnregisterView()
        {
            var serv = ServiceProvider.Default.GetService<IApplicationService>(typeof(IApplicationService));
            if (serv != null)
            {
                serv.Views.Remove(this);
            }
        }

        /// <summary>
        /// Returns null when no application service is available; otherwise the lookup is left to
        /// the service's GetView.
        /// </summary>
        protected T GetRegisteredView<T>(string name)
            where T : class, IView
        {
            var serv = ServiceProvider.Default.GetService<IApplicationService>(typeof(IApplicationService));
            if (serv == null)
                return null;

            return serv.GetView<T>(name);
        }

        #endregion

    }
}
