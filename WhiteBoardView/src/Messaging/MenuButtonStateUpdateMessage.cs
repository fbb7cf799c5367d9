/*
 * An interaction message that carries only a key. CreateInstanceCore returns a fresh instance with
 * the same key, so Freezable clones keep it.
 */
using System.Windows;
using WpfApplicationFramework.Messaging;

namespace WhiteBoard.View.Messaging
{
    internal class MenuButtonStateUpdateMessage : InteractionMessage
    {
        public MenuButtonStateUpdateMessage() : this(null) { }

        public MenuButtonStateUpdateMessage(string messageKey) : base(messageKey) { }

        protected override Freezable CreateInstanceCore()
        {
            return new MenuButtonStateUpdateMessage(this.MessageKey);
        }
    }
}
