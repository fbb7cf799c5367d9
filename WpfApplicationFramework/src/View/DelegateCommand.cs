/*
 * Command that runs a parameterless Action and asks an optional Func<bool> whether it may run,
 * ignoring any command parameter. CanExecuteChanged subscribers are kept twice: as weak references
 * in a private list that RaiseCanExecuteChanged calls directly, and, while automatic requery is
 * on, as subscribers to CommandManager.RequerySuggested. IsAutomaticRequeryDisabled moves the
 * listed handlers on and off RequerySuggested, so the list is the record of who is subscribed.
 * Exceptions from either delegate leave as ViewModelException.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Input;

namespace WpfApplicationFramework.View
{
    public class DelegateCommand : ICommand
    {
        private readonly Action _executeMethod;
        private readonly Func<bool> _canExecuteMethod;
        private bool _isAutomaticRequeryDisabled = false;
        /// <summary>
        /// Weak references to CanExecuteChanged handlers; dead entries are pruned when a handler is
        /// removed or when the handlers are called.
        /// </summary>
        private List<WeakReference> _canExecuteChangedHandlers;

        #region プロパティ

        public Action ExecuteMethod
        {
            [DebuggerStepThrough]
            get
            {
                return _executeMethod;
            }
        }

        public Func<bool> CanExecuteMethod
        {
            [DebuggerStepThrough]
            get
            {
                return _canExecuteMethod;
            }
        }

        public bool IsAutomaticRequeryDisabled
        {
            [DebuggerStepThrough]
            get
            {
                return _isAutomaticRequeryDisabled;
            }
            set
            {
                // Handlers move only on a real change, so setting the same value twice cannot
                // subscribe a handler to RequerySuggested twice.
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

        #endregion

        #region イベント

        public event EventHandler CanExecuteChanged
        {
            [DebuggerStepThrough]
            add
            {
                // A handler added while requery is disabled goes only to the list; enabling
                // requery later subscribes it through AddHandlersToRequerySuggested.
                if ( !_isAutomaticRequeryDisabled )
                {
                    CommandManager.RequerySuggested += value;
                }

                CommandManagerHelper.AddWeakReferenceHandler(
                    _canExecuteChangedHandlers, value );
            }

            [DebuggerStepThrough]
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

        #endregion

        #region コンストラクタ

        public DelegateCommand( Action executeMethod )
            : this( executeMethod, null, false )
        {
        }

        public DelegateCommand( Action executeMethod, Func<bool> canExecuteMethod )
            : this( executeMethod, canExecuteMethod, false )
        {
        }

        /// <summary>
        /// executeMethod must not be null; canExecuteMethod may be null, which means the command
        /// can always run.
        /// </summary>
        public DelegateCommand( Action executeMethod, Func<bool> canExecuteMethod,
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

        #endregion

        #region メソッド

        public void Execute()
        {
            if ( _executeMethod != null )
            {
                // A ViewModelException passes through unchanged; any other exception is wrapped
                // with the same message and kept as the inner exception.
                try
                {
                    _executeMethod();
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
        }

        public bool CanExecute()
        {
            if ( _canExecuteMethod != null )
            {
                try
                {
                    return _canExecuteMethod();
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

            // No predicate means the command is always executable.
            return true;
        }

        /// <summary>
        /// Calls only the weakly held handlers and does not go through CommandManager, so other
        /// commands are not requeried.
        /// </summary>
        public void RaiseCanExecuteChanged()
        {
            OnCanExecuteChanged();
        }

        protected virtual void OnCanExecuteChanged()
        {
            CommandManagerHelper.CallWeakReferenceHandlers(
                _canExecuteChangedHandlers, this );
        }

        #endregion

        #region ICommand

        /// <summary>
        /// The parameter is ignored here and in CanExecute.
        /// </summary>
        void ICommand.Execute( object parameter )
        {
            Execute();
        }

        bool ICommand.CanExecute( object parameter )
        {
            return CanExecute();
        }

        #endregion
    }
}
