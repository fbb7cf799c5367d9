/*
 * Hit-tests a visual at a point in its own coordinates: the element hit, or the element hit or
 * its nearest ancestor of a type.
 */
using System.Windows;
using System.Windows.Media;

namespace WpfApplicationFramework.View
{
    public static class VisualExtensions
    {
        public static System.IntPtr GetWindowHandle(this Visual visual)
        {
            return WpfApplicationFramework.View.Helper.Win32Window.GetWindowHandle(visual);
        }

        public static Rect GetDescendantBounds(this Visual visual)
        {
            return System.Windows.Media.VisualTreeHelper.GetDescendantBounds(visual);
        }

        public static DependencyObject HitTest(this Visual visual, Point point)
        {
            var result = System.Windows.Media.VisualTreeHelper.HitTest(visual, point);
            return result != null ? result.VisualHit : null;
        }

        public static T HitTest<T>(this Visual visual, Point point)
            where T : DependencyObject
        {
            var hit = HitTest(visual, point);
            if (hit == null)
            {
                return null;
            }
            return (hit as T) ?? hit.FindVisualAncestor<T>();
        }
    }
}
