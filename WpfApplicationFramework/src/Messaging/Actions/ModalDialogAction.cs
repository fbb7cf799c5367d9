/*
 * Shows a modal window of a configured type when a dialog message arrives, and writes the dialog's
 * result back on the message. The window is created by reflection, trying four constructor shapes
 * in a fixed order so a window class can take the view model, the owner, both, or neither. The
 * view model is handed over either as a constructor argument or as DataContext. WindowType and
 * IsOwned are dependency properties, so they can be set in XAML where the action is attached.
 */
namespace WpfApplicationFramework.Messaging.Actions  
{  
    using System;  
    using System.Reflection;  
    using System.Windows;  
    using WpfApplicationFramework.Messaging.Message;  
  
    /// <summary>  
    /// This action handles ModalDialogMessage, which is used to show a modal  
    /// dialog window in the associated Window of this action.  
    /// </summary>  
    public class ModalDialogAction :  
        InteractionMessageAction<FrameworkElement>  
    {  
        #region Private Members  
  
        #region Dependency Properties  
  
        /// <summary>
        /// Null by default; while it is null or not a Window subclass, every incoming dialog
        /// message is refused.
        /// </summary>
        public static readonly DependencyProperty WindowTypeProperty =  
            DependencyProperty.Register(  
            "WindowType",  
            typeof(Type),  
            typeof(ModalDialogAction),  
            new UIPropertyMetadata(null));  
  
        /// <summary>
        /// Defaults to true; ownership also needs the message's own IsOwned flag, so either side
        /// can turn it off.
        /// </summary>
        public static readonly DependencyProperty IsOwnedProperty =  
            DependencyProperty.Register(  
            "IsOwned",  
            typeof(bool),  
            typeof(ModalDialogAction),  
            new UIPropertyMetadata(true));  
        #endregion Dependency Properties  
  
        #endregion Private Members  
  
        #region Constructors  
  
        #region Constructor(s)  
  
        /// <summary>  
        /// Initializes a new instance of the ModalDialogAction class.  
        /// </summary>  
        public ModalDialogAction()  
        {  
        }  
        #endregion Constructor(s)  
  
        #endregion Constructors  
  
        #region Methods  
  
        #region Protected Methods  
  
        protected override bool InvokeAction(InteractionMessage message)  
        {  
            ModalDialogMessage modalMessage = message as ModalDialogMessage;  
            if (modalMessage == null)  
            {  
                return false;  
            }  
  
            if (!this.IsValidWindowType(this.WindowType))  
            {  
                return false;  
            }  
  
            Window modalWindow = null;  
            // Owner is set only when both flags are true; for example, message.IsOwned = true with
            // this.IsOwned = false gives a null owner and an unowned window.
            Window owner = (modalMessage.IsOwned && this.IsOwned) ?  
                Window.GetWindow(this.AssociatedObject) : null;  
  
            // GetConstructor matches parameter types exactly, so a constructor declared as
            // (MyViewModel vm) is not found here; only a parameter typed object qualifies.
            ConstructorInfo ci = this.WindowType.GetConstructor(  
                new Type[] { typeof(object) });  
            if (ci != null)  
            {  
                modalWindow = (Window)ci.Invoke(new object[]  
                    { modalMessage.ViewModel });  
                modalWindow.Owner = owner;  
            }  
  
            if (modalWindow == null)  
            {  
                ci = this.WindowType.GetConstructor(  
                    new Type[] { typeof(Window) });  
                if (ci != null)  
                {  
                    // In this shape the owner goes to the constructor, possibly as null, and the
                    // view model is applied afterward as DataContext.
                    modalWindow = (Window)ci.Invoke(new object[]  
                        { owner });  
                    modalWindow.DataContext = modalMessage.ViewModel;  
                }  
            }  
  
            if (modalWindow == null)  
            {  
                ci = this.WindowType.GetConstructor(  
                    new Type[] { typeof(Window), typeof(object) });  
                if (ci != null)  
                {  
                    // Here the action sets neither Owner nor DataContext; the window's constructor
                    // receives both and must apply them itself.
                    modalWindow = (Window)ci.Invoke(new object[]  
                        { owner, modalMessage.ViewModel });  
                }  
            }  
  
            if (modalWindow == null)  
            {  
                ci = this.WindowType.GetConstructor(  
                    Type.EmptyTypes);  
                if (ci != null)  
                {  
                    // Last resort: the parameterless constructor, with Owner and DataContext set
                    // afterward.
                    modalWindow = (Window)ci.Invoke(null);  
                    modalWindow.Owner = owner;  
                    modalWindow.DataContext = modalMessage.ViewModel;  
                }  
            }  
  
            if (modalWindow == null)  
            {  
                // No constructor shape matched, so nothing is shown and the message is reported as
                // not handled.
                return false;  
            }  
  
            modalWindow.ShowInTaskbar = modalMessage.ShowInTaskbar;  
            // Both settings come from the message and are applied before ShowDialog, since the
            // startup location only takes effect when the window is first shown.
            modalWindow.WindowStartupLocation = modalMessage.StartupLocation;  
            // ShowDialog blocks until the window closes; a null result is stored as false.
            modalMessage.DialogResult = modalWindow.ShowDialog() ?? false;  
            return true;  
        }  
  
        #endregion Protected Methods  
  
        #region Private Methods  
  
        private bool IsValidWindowType(Type type)  
        {  
            // IsSubclassOf is false for Window itself, so WindowType = typeof(Window) is rejected;
            // only derived window classes pass.
            if (type != null && type.IsSubclassOf(typeof(Window)))  
            {  
                return true;  
            }  
  
            return false;  
        }  
        #endregion Private Methods  
  
        #endregion Methods  
  
        #region Properties  
  
        #region Public Properties  
  
        /// <summary>  
        /// Gets or sets the type of the window to construct when an instance  
        /// of ModalDialogMessage is incoming.  
        /// </summary>  
        /// <value>The type object to construct a window.</value>  
        public Type WindowType  
        {  
            get  
            {  
                return (Type)this.GetValue(WindowTypeProperty);  
            }  
            set  
            {  
                this.SetValue(WindowTypeProperty, value);  
            }  
        }  
  
        /// <summary>  
        /// Gets or sets a value indicating whether a window constructed by  
        /// this action is owned by the window either it associated with or  
        /// not.  
        /// </summary>  
        /// <value>  
        /// <b>True</b> if the window is owned by the associated window of the  
        /// action; otherwise <b>False</b>. The default value is <b>True</b>.  
        /// </value>  
        public bool IsOwned  
        {  
            get  
            {  
                return (bool)this.GetValue(IsOwnedProperty);  
            }  
            set  
            {  
                this.SetValue(IsOwnedProperty, value);  
            }  
        }  
  
        #endregion Public Properties  
  
        #endregion Properties  
    }  
}
