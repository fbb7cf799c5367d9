using System;
using System.Windows;
using System.Windows;
using System.Reflection;

namespace WpfApplicationFramework.Messaging.Actions
{
    /// <summary>
    /// A action that raise a modal dialog created <see cref="WindowType"/> in message thread.
    /// </summary>
	public class ModalDialogAction : InteractionMessageAction<FrameworkElement>
    {
        #region Dependency Properties

        /// <summary>
        /// The window type of dialog. this property is the dependency property.
        /// This property must set to sub-class of <see cref="System.Windows.Window"/>,
        /// otherwise won't show a dialog.
        /// </summary>
        /// <value>The window type.</value>
		public static readonly DependencyProperty WindowTypeProperty =
            DependencyProperty.Register("WindowType", typeof(Type), typeof(ModalDialogAction), new UIPropertyMetadata(null));

        #endregion

        #region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="ModalDialogAction"/> class.
		/// </summary>
		public ModalDialogAction()
		{
		}
		#endregion
		#region Private Methods

        /// <summary>
        /// If the provided message is the acceptable type, this method execute the action.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <returns>
        /// If the provided message is the acceptable type and the action was executed, the method returns true.
        /// Otherwise, returns false.
        /// </returns>
		protected override bool InvokeAction(InteractionMessage message)
        {
            var msg = message as WpfApplicationFramework.Messaging.Message.ModalDialogMessage;
            if (msg == null)
                return false;

            if (!IsValidWindowType(this.WindowType))
                return false;

            Window wndObj = null;

            var owner = msg.IsOwned == true && this.IsOwned == true ? Window.GetWindow(this.AssociatedObject) : null;

            // Invoke constructor and try to create the dialog instance.
            ConstructorInfo constructor = this.WindowType.GetConstructor(new Type[] { typeof(object) });
            if (constructor != null)
            {
                wndObj = (Window)constructor.Invoke(new object[] { msg.ViewModel });
                wndObj.Owner = owner;
            }

            if (wndObj == null)
            {
                constructor = this.WindowType.GetConstructor(new Type[] { typeof(Window) });
                if (constructor != null)
                {
                    wndObj = (Window)constructor.Invoke(new object[] { owner });
                    wndObj.DataContext = msg.ViewModel;
                }
            }

            if (wndObj == null)
            {
                constructor = this.WindowType.GetConstructor(new Type[] { typeof(Window), typeof(object) });
                if (constructor != null)
                {
                    wndObj = (Window)constructor.Invoke(new object[] { owner, msg.ViewModel });
                }
            }

            if (wndObj == null)
            {
                constructor = this.WindowType.GetConstructor(Type.EmptyTypes);
                if (constructor != null)
                {
                    wndObj = (Window)constructor.Invoke(null);
                    wndObj.Owner = owner;
                    wndObj.DataContext = msg.ViewModel;
                }
            }

            // bad param.
            if (wndObj == null)
                return false;

            wndObj.ShowInTaskbar = msg.ShowInTaskbar;
            wndObj.WindowStartupLocation = msg.StartupLocation;
            msg.DialogResult = wndObj.ShowDialog() ?? false;

            return true;
        }
        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets a window type of dialog. this property is the dependency property.
        /// This property must set to sub-class of <see cref="System.Windows.Window"/>,
        /// otherwise won't show a dialog.
        /// </summary>
        /// <value>The window type.</value>
        public Type WindowType
        {
            get { return (Type)GetValue(WindowTypeProperty); }
            set { SetValue(WindowTypeProperty, value); }
        }

        #endregion

        #region Dependency Properties


        public static readonly DependencyProperty IsOwnedProperty =
            DependencyProperty.Register("IsOwned", typeof(bool), typeof(ModalDialogAction), new UIPropertyMetadata(true));

        #endregion
        #region Properties

        /// <summary>
        /// Gets or sets the message box owner flag.
        /// </summary>
        /// <value>
        /// The message box owner flag. if a dialog should be owned to a parent, 
        /// must be true. otherwise, false.
        /// True means depending.
        /// </value>
        /// <remarks>
        /// This property - owner - imply modal or non-modal.
        /// <br/>
        /// if dialog has no owner, the dialog is non-modal(Modeless).
        /// <br/>
        /// if dialog is owned to a parent, the dialog is modal.
        /// </remarks>
        /// <seealso cref="WpfApplicationFramework.Messaging.Message.MessageBoxMessageBase"/>
        public bool IsOwned
        {
            get { return (bool)GetValue(IsOwnedProperty); }
            set { SetValue(IsOwnedProperty, value); }
        }

        #endregion
        /// <summary>
        /// Determines whether [is valid window type] [the specified type].
        /// </summary>
        /// <param name="type">The type.</param>
        /// <returns>
        ///   <c>true</c> if [is valid window type] [the specified type]; otherwise, <c>false</c>.
        /// </returns>
        private bool IsValidWindowType(Type type)
        {
            if (type == null ||
                type.IsSubclassOf(typeof(Window)) == false)
                return false;
            return true;
        }
    }
}
