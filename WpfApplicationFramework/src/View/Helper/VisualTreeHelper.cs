/*
 * Walks the visual tree: finds the nearest ancestor or the first descendant of a type, and hands
 * the plain tree steps on to System.Windows.Media.VisualTreeHelper.
 */
using System.Windows;

namespace WpfApplicationFramework.View.Helper
{
    public static class VisualTreeHelper
    {
        public static T FindVisualAncestor<T>(DependencyObject obj)
            where T : DependencyObject
        {
            return obj.FindVisualAncestor<T>();
        }

        public static T FindVisualChild<T>(DependencyObject obj)
            where T : DependencyObject
        {
            return obj.FindVisualChild<T>();
        }

        public static DependencyObject GetParent(DependencyObject reference)
        {
            return System.Windows.Media.VisualTreeHelper.GetParent(reference);
        }

        public static DependencyObject GetChild(DependencyObject reference, int childIndex)
        {
            return System.Windows.Media.VisualTreeHelper.GetChild(reference, childIndex);
        }

        public static int GetChildrenCount(DependencyObject reference)
        {
            return System.Windows.Media.VisualTreeHelper.GetChildrenCount(reference);
        }
    }
}
