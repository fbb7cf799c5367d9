/*
 * Interaction message that carries an IWin32Window. The window is stored in a dependency property,
 * so it takes part in the Freezable behaviour of the message. Cloning copies both the window and
 * the message key into the new instance.
 */
namespace WpfApplicationFramework.Messaging.Message.Windows
{
    using System;
    using System.Windows;
    using System.Windows.Interop;

    public class WindowForegroundMessage : InteractionMessage
    {
        #region Constructor

        public WindowForegroundMessage(IWin32Window window)
            : this(window, null)
        {
        }

        /// <summary>
        /// The one-argument constructor passes a null messageKey through to the base.
        /// </summary>
        public WindowForegroundMessage(IWin32Window window, String messageKey)
            : base(messageKey)
        {
            this.Window = window;
        }

        #endregion

        #region Public Properties

        public IWin32Window Window
        {
            get { return (IWin32Window)GetValue(WindowProperty); }
            set { SetValue(WindowProperty, value); }
        }

        #endregion

        #region Public Static Fields

        public static readonly DependencyProperty WindowProperty =
            DependencyProperty.Register("Window", typeof(IWin32Window), typeof(WindowForegroundMessage), new UIPropertyMetadata());

        #endregion

        #region Protected Method


        /// <summary>
        /// Freezable cloning creates the new instance here, so it starts with the same Window and
        /// MessageKey as this one.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new WindowForegroundMessage(this.Window, this.MessageKey);
        }

        #endregion
    }
}
