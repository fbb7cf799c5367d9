/*
 * Trigger action that scrolls its ListBox to the item named by a ScrollIntoViewMessage parameter.
 */
using System.Windows.Controls;
using System.Windows.Interactivity;

namespace WhiteBoard.View
{
    class ScrollIntoViewAction : TriggerAction<ListBox>
    {
        protected override void Invoke(object parameter)
        {
            var message = parameter as ScrollIntoViewMessage;
            // Other parameter types and a null Item are ignored.
            if(message == null) return;

            if(message.Item != null)
            {
                AssociatedObject.ScrollIntoView(message.Item);
            }
        }
    }
}
