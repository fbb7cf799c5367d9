/*
 * Converts between the WPF rectangle (Rect, Int32Rect) and the System.Drawing rectangles, and
 * gives the centre and far edges of a rectangle. Conversions to integer rectangles round each
 * edge outward (floor of the near edges, ceiling of the far edges), so the result covers the source.
 */
using System;
using System.Drawing;
using System.Windows;

namespace WpfApplicationFramework
{
    public static class RectExtensions
    {
        public static System.Windows.Point Center(this Rect rect)
        {
            return new System.Windows.Point(rect.X + rect.Width / 2, rect.Y + rect.Height / 2);
        }

        public static Rectangle ToRectangle(this Rect rect)
        {
            if (rect.IsEmpty)
            {
                return Rectangle.Empty;
            }
            return Rectangle.FromLTRB(
                (int)Math.Floor(rect.Left), (int)Math.Floor(rect.Top),
                (int)Math.Ceiling(rect.Right), (int)Math.Ceiling(rect.Bottom));
        }

        public static RectangleF ToRectangleF(this Rect rect)
        {
            if (rect.IsEmpty)
            {
                return RectangleF.Empty;
            }
            return new RectangleF((float)rect.X, (float)rect.Y, (float)rect.Width, (float)rect.Height);
        }

        public static Int32Rect ToInt32Rect(this Rect rect)
        {
            if (rect.IsEmpty)
            {
                return Int32Rect.Empty;
            }
            return rect.ToRectangle().ToInt32Rect();
        }

        public static PointF Center(this RectangleF rect)
        {
            return new PointF(rect.X + rect.Width / 2, rect.Y + rect.Height / 2);
        }

        public static Rect ToRect(this RectangleF rect)
        {
            return new Rect(rect.X, rect.Y, rect.Width, rect.Height);
        }

        public static Rectangle ToRectangle(this RectangleF rect)
        {
            return Rectangle.FromLTRB(
                (int)Math.Floor(rect.Left), (int)Math.Floor(rect.Top),
                (int)Math.Ceiling(rect.Right), (int)Math.Ceiling(rect.Bottom));
        }

        public static System.Drawing.Point Center(this Rectangle rect)
        {
            return new System.Drawing.Point(rect.X + rect.Width / 2, rect.Y + rect.Height / 2);
        }

        public static Rect ToRect(this Rectangle rect)
        {
            return new Rect(rect.X, rect.Y, rect.Width, rect.Height);
        }

        public static Int32Rect ToInt32Rect(this Rectangle rect)
        {
            return new Int32Rect(rect.X, rect.Y, rect.Width, rect.Height);
        }

        public static int GetRight(this Int32Rect rect)
        {
            return rect.X + rect.Width;
        }

        public static int GetBottom(this Int32Rect rect)
        {
            return rect.Y + rect.Height;
        }
    }
}
