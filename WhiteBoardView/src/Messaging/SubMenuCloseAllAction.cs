/*
 * Closes the associated MainWindow's submenu when it receives a SubMenuCloseAllMessage. It returns
 * false for any other message, leaving that message unhandled.
 */
using WpfApplicationFramework.Messaging;

namespace WhiteBoard.View.Messaging {
    internal class SubMenuCloseAllAction : InteractionMessageAction<MainWindow> {

        public SubMenuCloseAllAction() {
        }

        protected override bool InvokeAction(InteractionMessage message) {
            if (message is SubMenuCloseAllMessage == false) {
                return false;
            }

            base.AssociatedObject.CloseSubMenu();
            return true;
        }
    }
}
