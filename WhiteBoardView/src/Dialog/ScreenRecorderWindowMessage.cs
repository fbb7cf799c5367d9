/*
 * Interaction message carrying a WindowAction to a ScreenRecorderDialog, with the action held in a
 * dependency property so it can be set from XAML or bindings.
 */
using System;
using System.Windows;
using WhiteBoard.View.Resource.String;

namespace WhiteBoard.View.Dialog
{
    class ScreenRecorderWindowMessage : WpfApplicationFramework.Messaging.InteractionMessage
    {
        /// <summary>
        /// Defaults to Close when no action is given, as with the parameterless constructor.
        /// </summary>
        public static readonly DependencyProperty ActionProperty =
            DependencyProperty.Register("Action", typeof(WpfApplicationFramework.Messaging.Message.Windows.WindowAction), typeof(ScreenRecorderWindowMessage), new UIPropertyMetadata(WpfApplicationFramework.Messaging.Message.Windows.WindowAction.Close));

        public ScreenRecorderWindowMessage() {}

        public ScreenRecorderWindowMessage(WpfApplicationFramework.Messaging.Message.Windows.WindowAction action, string messageKey)
            : base(messageKey)
        {
            this.Action = action;
        }

        /// <summary>
        /// Passes a null message key to the base.
        /// </summary>
        public ScreenRecorderWindowMessage(WpfApplicationFramework.Messaging.Message.Windows.WindowAction action) : this(action, null) { }

        protected override System.Windows.Freezable CreateInstanceCore()
        {
            // Freezable copies go through this, so the clone carries the same action and message
            // key.
            return new ScreenRecorderWindowMessage(this.Action, base.MessageKey);
        }

        public WpfApplicationFramework.Messaging.Message.Windows.WindowAction Action
        {
            get { return (WpfApplicationFramework.Messaging.Message.Windows.WindowAction)base.GetValue(ActionProperty); }
            set { base.SetValue(ActionProperty, value); }
        }
    }
}
