/*
 * A messaging message with an optional key, used to ask that all submenus close.
 * CreateInstanceCore returns a new instance with the same key, which Freezable copying relies on
 * to keep the key.
 */
using System.Windows;
using WpfApplicationFramework.Messaging;

namespace WhiteBoard.View.Messaging
{
    internal class SubMenuCloseAllMessage : InteractionMessage
    {
        public SubMenuCloseAllMessage()
            : base(null)
        {

        }

        public SubMenuCloseAllMessage(string messageKey)
            : base(messageKey)
        {

        }

        protected override Freezable CreateInstanceCore()
        {
            return new SubMenuCloseAllMessage(MessageKey);
        }
    }
}
