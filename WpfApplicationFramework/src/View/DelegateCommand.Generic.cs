/*
 * Command that runs an Action<T> with the command parameter and asks an optional Func<T, bool>
 * whether it may run; otherwise the same as DelegateCommand (weakly kept CanExecuteChanged
 * subscribers, automatic requery through CommandManager, delegate exceptions leave as
 * ViewModelException). A parameter that is not a T reaches the delegates as default(T).
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;

namespace WpfApplicationFramework.View
{
    public class DelegateCommand<T> : ICommand
    {
        private readonly Action<T> _executeMethod;
        private readonly Func<T, bool> _canExecuteMethod;
        private bool _isAutomaticRequeryDisabled = false;
        private List<WeakReference> _canExecuteChangedHandlers;

        public DelegateCommand( Action<T> executeMethod )
            : this( executeMethod, null, false )
        {
        }

        public DelegateCommand( Action<T> executeMethod, Func<T, bool> canExecuteMethod )
            : this( executeMethod, canExecuteMethod, false )
        {
        }

        public DelegateCommand( Action<T> executeMethod, Func<T, bool> canExecuteMethod,
            bool isAutomaticRequeryDisabled )
        {
            if ( executeMethod == null )
            {
                throw new ArgumentNullException( "executeMethod" );
            }

            _executeMethod = executeMethod;
            _canExecuteMethod = canExecuteMethod;
            _isAutomaticRequeryDisabled = isAutomaticRequeryDisabled;
            _canExecuteChangedHandlers = new List<WeakReference>();
        }

        public bool IsAutomaticRequeryDisabled
        {
            get
            {
                return _isAutomaticRequeryDisabled;
            }
            set
            {
                if ( _isAutomaticRequeryDisabled != value )
                {
                    if ( value )
                    {
                        CommandManagerHelper.RemoveHandlersFromRequerySuggested(
                            _canExecuteChangedHandlers );
                    }
                    else
                    {
                        CommandManagerHelper.AddHandlersToRequerySuggested(
                            _canExecuteChangedHandlers );
                    }
                    _isAutomaticRequeryDisabled = value;
                }
            }
        }

        public event EventHandler CanExecuteChanged
        {
            add
            {
                if ( !_isAutomaticRequeryDisabled )
                {
                    CommandManager.RequerySuggested += value;
                }

                CommandManagerHelper.AddWeakReferenceHandler(
                    _canExecuteChangedHandlers, value );
            }
            remove
            {
                if ( !_isAutomaticRequeryDisabled )
                {
                    CommandManager.RequerySuggested -= value;
                }

                CommandManagerHelper.RemoveWeakReferenceHandler(
                    _canExecuteChangedHandlers, value );
            }
        }

        public void Execute( T parameter )
        {
            try
            {
                _executeMethod( parameter );
            }
            catch ( ViewModelException )
            {
                throw;
            }
            catch ( Exception ex )
            {
                throw new ViewModelException( ex.Message, ex );
            }
        }

        public bool CanExecute( T parameter )
        {
            if ( _canExecuteMethod != null )
            {
                try
                {
                    return _canExecuteMethod( parameter );
                }
                catch ( ViewModelException )
                {
                    throw;
                }
                catch ( Exception ex )
                {
                    throw new ViewModelException( ex.Message, ex );
                }
            }

            return true;
        }

        public void RaiseCanExecuteChanged()
        {
            OnCanExecuteChanged();
        }

        protected virtual void OnCanExecuteChanged()
        {
            CommandManagerHelper.CallWeakReferenceHandlers(
                _canExecuteChangedHandlers, this );
        }

        void ICommand.Execute( object parameter )
        {
            Execute( parameter is T ? (T)parameter : default(T) );
        }

        bool ICommand.CanExecute( object parameter )
        {
            return CanExecute( parameter is T ? (T)parameter : default(T) );
        }
    }
}
