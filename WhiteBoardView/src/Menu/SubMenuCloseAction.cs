/*
 * Trigger action that closes the submenu containing the element it is attached to.
 */
using System.Windows;
using System.Windows.Interactivity;
using WpfApplicationFramework.View;

namespace WhiteBoard.View.Menu
{
    class SubMenuCloseAction : TriggerAction<FrameworkElement>
    {
        public SubMenuCloseAction() { }

        protected override void Invoke(object parameter)
        {
            // Looks for the nearest DrawingSubMenuPanel above in the visual tree; if there is
            // none, nothing happens.
            var control = AssociatedObject.FindVisualAncestor<DrawingSubMenuPanel>();
            if (null != control)
                control.ParentMenu.CloseSubMenu();
        }
    }
}
