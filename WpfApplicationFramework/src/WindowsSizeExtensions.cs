/*
 * Converts a WPF Size to the System.Drawing integer and float size types, truncating toward zero
 * for the integer form.
 */
using System.Drawing;
using System.Windows;

namespace WpfApplicationFramework
{
    public static class WindowsSizeExtensions
    {
        public static System.Drawing.Size ToDrawingSize(this System.Windows.Size point)
        {
            // Truncation drops fractions: a width of 10.9 becomes 10.
            return new System.Drawing.Size((int)point.Width, (int)point.Height);
        }

        public static SizeF ToDrawingSizeF(this System.Windows.Size point)
        {
            // Narrowing to float may round widths and heights that have many significant digits.
            return new SizeF((float)point.Width, (float)point.Height);
        }
    }
}
