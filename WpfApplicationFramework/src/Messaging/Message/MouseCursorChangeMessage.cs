/*
 * Asks the view to show Cursor on its window; the cursor shown before comes back as OldCursor
 * (kept in the response slot, which stays writable after the messenger freezes the message).
 */
namespace WpfApplicationFramework.Messaging.Message
{
    using System.Windows;
    using System.Windows.Input;

    public class MouseCursorChangeMessage : ResponsiveInteractionMessage<Cursor>
    {
        public static readonly DependencyProperty CursorProperty =
            DependencyProperty.Register("Cursor", typeof(Cursor), typeof(MouseCursorChangeMessage), new UIPropertyMetadata(null));

        public MouseCursorChangeMessage()
        {
        }

        public MouseCursorChangeMessage(Cursor cursor)
            : this(cursor, null)
        {
        }

        public MouseCursorChangeMessage(Cursor cursor, string messageKey)
            : base(messageKey)
        {
            this.Cursor = cursor;
        }

        protected override Freezable CreateInstanceCore()
        {
            return new MouseCursorChangeMessage(this.Cursor, this.MessageKey);
        }

        public Cursor Cursor
        {
            get { return (Cursor)this.GetValue(CursorProperty); }
            set { this.SetValue(CursorProperty, value); }
        }

        public Cursor OldCursor
        {
            get { return this.Response; }
            set { this.Response = value; }
        }
    }
}
