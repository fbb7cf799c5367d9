/*
 * Wraps another ICommand, set through the Command dependency property, as a Freezable that can be
 * bound, and forwards CanExecute and CanExecuteChanged to it. Execute first raises
 * CommandExecuting so a listener can cancel, then runs the wrapped command and raises
 * CommandExecuted, either with no error or with the caught exception. The exception is rethrown
 * unless a listener marks it handled.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;

namespace WpfApplicationFramework.View
{
    public class CommandReference : Freezable, ICommand
    {
        public CommandReference()
        {
            // assign "empty" handlers, so Execute() can avoid a null testing
            this.CommandExecuting += new EventHandler<CancelEventArgs>((sender, e) => { /* dummy */ });
            this.CommandExecuted += new EventHandler<CommandExecutedEventArgs>((sender, e) => { /* dummy */ });
        }

        /// <summary>
        /// Freezable cloning creates a new instance through this constructor, so the clone also
        /// receives the dummy handlers.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new CommandReference();
        }

        #region Implementation of ICommand

        public void Execute(object parameter)
        {
            // ask him to cancel, if he doesn't want to handle this call
            CancelEventArgs e = new CancelEventArgs();
            // All handlers share one args object, so the last handler to write Cancel decides.
            this.commandExecuting(this, e);

            if (e.Cancel)
            {
                return;
            }

            try
            {
                // handle this call...
                this.Command.Execute(parameter);
            }
            catch (Exception ex)
            {
                // The exception travels in the args so listeners can inspect it and set
                // ErrorHandled to suppress it.
                CommandExecutedEventArgs args = new CommandExecutedEventArgs(ex);

                this.commandExecuted(this, args);

                // A bare throw rethrows the exception with its original stack trace.
                if (!args.ErrorHandled)
                {
                    // the error was not handled by any listener, so pass it on
                    throw;
                }
                return;
            }

            // tell him, we have successfully handled this call...
            this.commandExecuted(this, new CommandExecutedEventArgs());
        }

        public bool CanExecute(object parameter)
        {
            // Reports false while no command is assigned.
            return this.Command != null && this.Command.CanExecute(parameter);
        }

        public event EventHandler CanExecuteChanged
        {
            add
            {
                ICommand command = this.Command;
                if (command != null) { command.CanExecuteChanged -= this.canExecuteChanged; }
                this.canExecuteChanged += value;
                if (command != null) { command.CanExecuteChanged += this.canExecuteChanged; }
            }
            remove
            {
                ICommand command = this.Command;
                if (command != null) { command.CanExecuteChanged -= this.canExecuteChanged; }
                this.canExecuteChanged -= value;
                if (command != null) { command.CanExecuteChanged += this.canExecuteChanged; }
            }
        }
        /// <summary>
        /// Holds the CanExecuteChanged subscribers; OnCommandPropertyChanged moves this delegate
        /// from the old command to the new one.
        /// </summary>
        private EventHandler canExecuteChanged;

        #endregion

        #region Command Dependency Property

        public static readonly DependencyProperty CommandProperty = DependencyProperty.Register("Command", typeof(ICommand), typeof(CommandReference), new PropertyMetadata(OnCommandPropertyChanged));

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        private static void OnCommandPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            CommandReference commandReference = (d as CommandReference);
            ICommand oldCommand = (e.OldValue as ICommand);
            ICommand newCommand = (e.NewValue as ICommand);

            // Unhooking from the old command stops it from raising CanExecuteChanged to this
            // wrapper's subscribers.
            if (oldCommand != null) { oldCommand.CanExecuteChanged -= commandReference.canExecuteChanged; }
            if (newCommand != null) { newCommand.CanExecuteChanged += commandReference.canExecuteChanged; }
        }

        #endregion

        #region CommandExecuting Event

        public event EventHandler<CancelEventArgs> CommandExecuting
        {
            add { this.commandExecuting += value; }
            remove { this.commandExecuting -= value; }
        }
        private EventHandler<CancelEventArgs> commandExecuting;

        #endregion

        #region CommandExecuted Event

        public event EventHandler<CommandExecutedEventArgs> CommandExecuted
        {
            add { this.commandExecuted += value; }
            remove { this.commandExecuted -= value; }
        }
        private EventHandler<CommandExecutedEventArgs> commandExecuted;

        #endregion
    }

    /// <summary>
    /// Error is null after a successful run and set when the wrapped command threw.
    /// </summary>
    public class CommandExecutedEventArgs : EventArgs
    {
        public CommandExecutedEventArgs()
        {
        }

        public CommandExecutedEventArgs(Exception error)
        {
            Error = error;
        }

        public Exception Error { get; private set; }
        /// <summary>
        /// Set by a CommandExecuted listener to stop Execute from rethrowing Error.
        /// </summary>
        public bool ErrorHandled { get; set; }
    }
}
