/*
 * Base of the models and view models: raises PropertyChanged by name or by a property
 * expression such as () => this.Name, and keeps the dispatcher of the thread it belongs to.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Windows.Threading;

namespace WpfApplicationFramework
{
    public abstract class NotificationObject : INotifyPropertyChanged
    {
        readonly Dispatcher _dispatcher;

        protected NotificationObject(Dispatcher dispatcher)
        {
            _dispatcher = dispatcher;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The dispatcher given at construction.
        /// </summary>
        public Dispatcher Dispatcher
        {
            get { return _dispatcher; }
        }

        protected virtual void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(sender, e);
            }
        }

        public void RaisePropertyChanged(string propName)
        {
            OnPropertyChanged(this, new PropertyChangedEventArgs(propName));
        }

        public void RaisePropertyChanged<T>(Expression<Func<T>> propExpression)
        {
            RaisePropertyChanged(PropertySupport.ExtractPropertyName(propExpression));
        }
    }
}
