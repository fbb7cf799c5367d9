/*
 * Converts WPF stylus points to System.Drawing points and measures the straight-line distance
 * between two of them.
 */
using System;

using System.Windows.Input;
using System.Drawing;

namespace WpfApplicationFramework
{
    public static class StylusPointExtensions
    {
        /// <summary>double型の座標をint型に切り捨てて返します</summary>
        /// <returns>StylusPoint.X/Yを<see cref="System.Drawing.Point"/>にセットして返します</returns>
        public static Point ToDrawingPoint(this StylusPoint sp)
        {
            // Casting to int truncates toward zero, so X 2.9 becomes 2 and X -1.7 becomes -1.
            return new Point((int)sp.X, (int)sp.Y); // これは System.Drawing
        }

        /// <summary>StylusPointをPointFに変換します</summary>
        /// <returns>StylusPoint.X/Yを<see cref="System.Drawing.PointF"/>にセットして返します</returns>
        public static PointF ToDrawingPointF(this StylusPoint sp)
        {
            return new PointF((float)sp.X, (float)sp.Y); // これは System.Drawing
        }

        /// <summary>StylusPoint同士の距離を測定します</summary>
        /// <param name="sp1">StylusPoint</param>
        /// <param name="sp2">StylusPoint</param>
        public static double GetDistance(this StylusPoint sp1, StylusPoint sp2)
        {
            // Euclidean distance: points (0,0) and (3,4) give 5, and swapping the arguments gives
            // the same result.
            return System.Math.Sqrt(System.Math.Pow(sp2.X-sp1.X, 2)
                + System.Math.Pow(sp2.Y-sp1.Y, 2));
        }
    }

}
