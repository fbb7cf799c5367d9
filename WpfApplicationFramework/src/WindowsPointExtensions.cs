/*
 * Converts a WPF point to the System.Drawing integer and float point types and to stylus points,
 * and measures the distance between two WPF points. The integer conversion truncates toward zero,
 * and the float conversion may lose precision.
 */
using System;
using System.Drawing;
using System.Windows;
using System.Windows.Input;

namespace WpfApplicationFramework
{
    public static class WindowsPointExtensions
    {
        public static System.Drawing.Point ToDrawingPoint(this System.Windows.Point point)
        {
            // Truncates toward zero, so (2.9, −0.5) becomes (2, 0).
            return new System.Drawing.Point((int)point.X, (int)point.Y);
        }

        public static PointF ToDrawingPointF(this System.Windows.Point point)
        {
            // Narrowing double to float keeps about seven significant digits, so large or finely
            // fractional coordinates are rounded.
            return new PointF((float)point.X, (float)point.Y);
        }

        public static StylusPoint ToStylusPoint(this System.Windows.Point point)
        {
            return new StylusPoint(point.X, point.Y);
        }

        public static StylusPoint ToStylusPoint(this System.Windows.Point point, float pressureFactor)
        {
            // The pressure factor must lie between 0 and 1, or StylusPoint throws.
            return new StylusPoint(point.X, point.Y, pressureFactor);
        }

        public static double GetDistance(this System.Windows.Point p1, System.Windows.Point p2)
        {
            // Euclidean distance in double; (1,1) and (4,5) give √(9 + 16) = 5.
            return Math.Sqrt(Math.Pow((p2.X - p1.X), 2) + Math.Pow((p2.Y - p1.Y), 2));
        }
    }
}
