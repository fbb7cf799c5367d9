/*
 * Converts PointF to integer and WPF points and to stylus points, and measures the straight-line
 * distance between two PointF values. The integer conversion truncates toward zero, while the
 * others widen float to double without loss.
 */
using System;
using System.Drawing;
using System.Windows;
using System.Windows.Input;

namespace WpfApplicationFramework
{
    public static class DrawingPointFExtensions
    {
        public static System.Drawing.Point ToDrawingPoint(this PointF point)
        {
            // A cast truncates toward zero: (1.7, −1.7) becomes (1, −1), not the nearest integers.
            return new System.Drawing.Point((int)point.X, (int)point.Y);
        }

        public static System.Windows.Point ToWindowsPoint(this PointF point)
        {
            return new System.Windows.Point(point.X, point.Y);
        }

        public static StylusPoint ToStylusPoint(this PointF point)
        {
            // Pressure factor is left at the StylusPoint default.
            return new StylusPoint(point.X, point.Y);
        }

        public static StylusPoint ToStylusPoint(this PointF point, float pressureFactor)
        {
            return new StylusPoint(point.X, point.Y, pressureFactor);
        }

        public static double GetDistance(this PointF p1, PointF p2)
        {
            // Euclidean distance; for example, (0,0) and (3,4) give √(9 + 16) = 5. The differences
            // are computed in float before being widened for Math.Pow.
            return Math.Sqrt(Math.Pow((p2.X - p1.X), 2) + Math.Pow((p2.Y - p1.Y), 2));
        }
    }
}
