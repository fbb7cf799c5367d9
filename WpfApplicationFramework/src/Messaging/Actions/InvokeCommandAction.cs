/*
 * Lets an Interactivity trigger run an ICommand: when the trigger fires, Invoke executes Command
 * with the bound CommandParameter, and a RoutedCommand is sent to CommandTarget. Setting Command
 * moves the CanExecuteChanged subscription from the old command to the new one. Each such
 * notification recomputes the base IsEnabled flag from CanExecute, using the same parameter and
 * target. The non-generic class fixes the associated object type to DependencyObject.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace WpfApplicationFramework.Messaging.Actions
{
    public class InvokeCommandAction<T> : TriggerAction<T> where T : DependencyObject
    {
        public static readonly DependencyProperty CommandTargetProperty =
            DependencyProperty.Register("CommandTarget", typeof(IInputElement), typeof(InvokeCommandAction<T>), (PropertyMetadata)new UIPropertyMetadata(null));
        public static readonly DependencyProperty CommandParameterProperty =
            DependencyProperty.Register("CommandParameter", typeof(object), typeof(InvokeCommandAction<T>), (PropertyMetadata)new UIPropertyMetadata(null));
        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.Register("Command", typeof(ICommand), typeof(InvokeCommandAction<T>), new UIPropertyMetadata((object)null, new PropertyChangedCallback(InvokeCommandAction<T>.OnCommandPropertyChanged)));

        public InvokeCommandAction()
        {
            
        }

        protected override void Invoke(object parameter)
        {
            // The trigger's own argument is ignored, so the command always receives
            // CommandParameter, and a null binding gives a null argument.
            this.ExecuteCommand(this.CommandParameter);
        }

        /// <summary>
        /// This runs only when the command raises CanExecuteChanged, so IsEnabled is not recomputed
        /// when Command or CommandParameter is merely assigned.
        /// </summary>
        private void CanExecuteChanged(object sender, EventArgs e)
        {
            if (this.Command != null)
            {
                RoutedCommand routedCommand = this.Command as RoutedCommand;
                if (routedCommand != null)
                    base.IsEnabled = routedCommand.CanExecute(this.CommandParameter, this.CommandTarget);
                else
                    base.IsEnabled = this.Command.CanExecute(this.CommandParameter);                    
            }
        }

        public ICommand Command
        {
            get
            {
                return (ICommand)base.GetValue(InvokeCommandAction<T>.CommandProperty);
            }
            set
            {
                base.SetValue(InvokeCommandAction<T>.CommandProperty, (object)value);
            }
        }

        /// <summary>
        /// This is registered as the Command property's change callback. Unhooking the old command
        /// first keeps the action from holding handlers on a command it no longer uses, and a null
        /// old or new value skips that side.
        /// </summary>
        private static void OnCommandPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            InvokeCommandAction<T> invokeCommandAction = d as InvokeCommandAction<T>;
            ICommand oldValue = (ICommand)e.OldValue;
            ICommand newValue = (ICommand)e.NewValue;
            if (oldValue != null)
                oldValue.CanExecuteChanged -= new EventHandler(invokeCommandAction.CanExecuteChanged);
            if (newValue != null)
                newValue.CanExecuteChanged += new EventHandler(invokeCommandAction.CanExecuteChanged);
        }        

        public IInputElement CommandTarget
        {
            get
            {
                return (IInputElement)base.GetValue(InvokeCommandAction<T>.CommandTargetProperty);
            }
            set
            {
                base.SetValue(InvokeCommandAction<T>.CommandTargetProperty, (object)value);
            }
        }

        public object CommandParameter
        {
            get
            {
                return base.GetValue(InvokeCommandAction<T>.CommandParameterProperty);
            }
            set
            {
                base.SetValue(InvokeCommandAction<T>.CommandParameterProperty, value);
            }
        }

        protected void ExecuteCommand(object parameter)
        {
            // With no Command set the call does nothing. A RoutedCommand is executed against
            // CommandTarget so routing starts from that element, and with a null target
            // RoutedCommand falls back to the element with keyboard focus.
            if (this.Command != null)
            {
                RoutedCommand routedCommand = this.Command as RoutedCommand;
                if (routedCommand != null)                
                    routedCommand.Execute(parameter, this.CommandTarget);                    
                else                
                    this.Command.Execute(parameter);                
            }
        }
    }

    public class InvokeCommandAction : InvokeCommandAction<DependencyObject>
    {
    }
}
