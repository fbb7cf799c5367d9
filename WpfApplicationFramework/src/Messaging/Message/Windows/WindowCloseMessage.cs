/*
 * Asks the view's window to close, with DialogResult as the dialog's result.
 */
using System.Windows;

namespace WpfApplicationFramework.Messaging.Message.Windows
{
    public class WindowCloseMessage : InteractionMessage
    {
        public static readonly DependencyProperty DialogResultProperty =
            DependencyProperty.Register("DialogResult", typeof(bool?), typeof(WindowCloseMessage), new UIPropertyMetadata(null));

        public WindowCloseMessage()
        {
        }

        public WindowCloseMessage(bool? dialogResult)
            : this(dialogResult, null)
        {
        }

        public WindowCloseMessage(bool? dialogResult, string messageKey)
            : base(messageKey)
        {
            this.DialogResult = dialogResult;
        }

        protected override Freezable CreateInstanceCore()
        {
            return new WindowCloseMessage(this.DialogResult, this.MessageKey);
        }

        public bool? DialogResult
        {
            get { return (bool?)GetValue(DialogResultProperty); }
            set { SetValue(DialogResultProperty, value); }
        }
    }
}
