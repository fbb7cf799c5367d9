/*
 * Converts a System.Drawing.Point to the WPF point and stylus point types and to PointF. The
 * integer coordinates are copied over unchanged, though floats hold integers exactly only up to
 * 2^24 in magnitude.
 */
using System.Drawing;
using System.Windows;
using System.Windows.Input;

namespace WpfApplicationFramework
{
    public static class DrawingPointExtensions
    {
        public static System.Windows.Point ToWindowsPoint(this System.Drawing.Point point)
        {
            return new System.Windows.Point(point.X, point.Y);
        }

        public static PointF ToDrawingPointF(this System.Drawing.Point point)
        {
            return new PointF(point.X, point.Y);
        }

        public static StylusPoint ToStylusPoint(this System.Drawing.Point point)
        {
            // A StylusPoint built without a pressure factor gets WPF's default of 0.5.
            return new StylusPoint(point.X, point.Y);
        }

        public static StylusPoint ToStylusPoint(this System.Drawing.Point point, float pressureFactor)
        {
            // StylusPoint throws ArgumentOutOfRangeException for a pressure factor outside 0 to 1.
            return new StylusPoint(point.X, point.Y, pressureFactor);
        }
    }
}
