using System.Windows;
using System.Windows.Media;

namespace WpfApplicationFramework.View
{
    /// <summary>
    /// Represents the collection of the method for <see cref="System.Windows.DependencyObject"/>.
    /// </summary>
    public static class DependencyObjectExtensions
    {
        /// <summary>
        /// Searches the appropriate ancestral element that is sent
        /// the specified request element.
        /// </summary>
        /// <typeparam name="T">The searching ancestor element .</typeparam>
        /// <param name="obj">A dependency object.</param>
        /// <returns>An appropriate ancestral element.</returns>
        public static T FindVisualAncestor<T>(this DependencyObject obj)
            where T : DependencyObject
        {
            do
            {
                obj = VisualTreeHelper.GetParent(obj);

                var v = obj as T;
                if (v != null)
                    return v;

            } while (obj != null);

            return null;
        }

        /// <summary>
        /// Searches the appropriate descendant element that is sent
        /// the specified request element.
        /// </summary>
        /// <typeparam name="T">The searching descendant element.</typeparam>
        /// <param name="obj">A dependency object.</param>
        /// <returns>An appropriate descendant element.</returns>
        public static T FindVisualChild<T>(this DependencyObject obj)
            where T : DependencyObject
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
            {
                var child = VisualTreeHelper.GetChild(obj, i);
                if (child == null) continue;

                T childItem = child as T;
                if (childItem != null) return childItem;

                T childOfChild = FindVisualChild<T>(child);
                if (childOfChild != null) return childOfChild;
            }
            return null;
        }
    }
}
