/*
 * Finds the panel that hosts an ItemsControl's generated items by walking the control's visual
 * tree depth-first.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace WpfApplicationFramework.View
{
    public static class ItemsControlExtensions
    {
        public static Panel GetItemsHostPanel(this ItemsControl itemsControl)
        {
            return GetItemsHostPanel(itemsControl.ItemContainerGenerator, itemsControl);
        }

        public static T GetItemsHostPanel<T>(this ItemsControl itemsControl) where T :Panel
        {
            return (T)GetItemsHostPanel((IItemContainerGenerator)itemsControl.ItemContainerGenerator, (DependencyObject)itemsControl);
        }

        private static Panel GetItemsHostPanel(this IItemContainerGenerator generator, DependencyObject control)
        {
            int count = VisualTreeHelper.GetChildrenCount(control);
            for (int i = 0; i < count; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(control, i);

                Panel panel = child as Panel;
                if (panel != null && panel.IsItemsHost)
                {
                    // A nested ItemsControl's host panel is skipped because it belongs to a
                    // different generator, but the search still descends into it on the next line.
                    if (generator == generator.GetItemContainerGeneratorForPanel(panel))
                        return (Panel)child;
                }

                panel = GetItemsHostPanel(generator, child);
                if (panel != null)
                    return panel;
            }
            // Null comes back when no matching panel exists, for example before the control's
            // template has been applied. The generic overload then returns null, and a host of
            // another panel type makes its cast throw InvalidCastException.
            return null;
        }
    }
}
