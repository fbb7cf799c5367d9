/*
 * Lets a TextBoxUpdateMessage restyle text through the TextPropertyDialog this action is attached
 * to, passing the message's font fields to UpdateTextBox. Any other message type is refused by
 * returning false, with no call made.
 */
using WpfApplicationFramework.Messaging;

namespace WhiteBoard.View.Dialog
{
    class TextBoxUpdateAction : InteractionMessageAction<TextPropertyDialog>
    {
        protected override bool InvokeAction(InteractionMessage message)
        {
            var msg = message as TextBoxUpdateMessage;
            if (msg == null)
                return false;

            this.AssociatedObject.UpdateTextBox(msg.FontFamilyName, msg.FontSize, msg.FontColor, msg.IsBoldFont, msg.IsItalicFont, msg.IsUnderlineFont);

            return true;
        }
    }
}
