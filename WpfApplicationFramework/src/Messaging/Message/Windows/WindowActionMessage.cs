/*
 * Asks the view's window to carry out Action, and to take Style and ResizeMode when they are set.
 */
using System.Windows;

namespace WpfApplicationFramework.Messaging.Message.Windows
{
    public class WindowActionMessage : InteractionMessage
    {
        public static readonly DependencyProperty ActionProperty =
            DependencyProperty.Register("Action", typeof(WindowAction), typeof(WindowActionMessage), new UIPropertyMetadata(WindowAction.Close));

        public static readonly DependencyProperty StyleProperty =
            DependencyProperty.Register("Style", typeof(WindowStyle?), typeof(WindowActionMessage), new UIPropertyMetadata(null));

        public static readonly DependencyProperty ResizeModeProperty =
            DependencyProperty.Register("ResizeMode", typeof(ResizeMode?), typeof(WindowActionMessage), new UIPropertyMetadata(null));

        public WindowActionMessage()
        {
        }

        public WindowActionMessage(WindowAction action)
            : this(action, null)
        {
        }

        public WindowActionMessage(WindowAction action, string messageKey)
            : base(messageKey)
        {
            this.Action = action;
        }

        protected override Freezable CreateInstanceCore()
        {
            return new WindowActionMessage(this.Action, this.MessageKey)
            {
                Style = this.Style,
                ResizeMode = this.ResizeMode,
            };
        }

        public WindowAction Action
        {
            get { return (WindowAction)GetValue(ActionProperty); }
            set { SetValue(ActionProperty, value); }
        }

        public WindowStyle? Style
        {
            get { return (WindowStyle?)GetValue(StyleProperty); }
            set { SetValue(StyleProperty, value); }
        }

        public ResizeMode? ResizeMode
        {
            get { return (ResizeMode?)GetValue(ResizeModeProperty); }
            set { SetValue(ResizeModeProperty, value); }
        }
    }
}
