/*
 * Maps the application's PenStyle line types onto the matching WPF DashStyles.
 */
using System.Windows;
using System.Windows.Ink;

namespace WhiteBoard.Model.DrawingObject
{
    /// <summary>
    /// <see cref="PenStyle"/>の拡張メソッドを表します。
    /// </summary>
    public static class PenStyleExtensions
    {
        /// <summary>
        /// <see cref="PenStyle"/>を<see cref="System.Windows.Media.DashStyle"/>に変換します。
        /// </summary>
        /// <param name="style">変換する線種</param>
        /// <returns>
        /// 引数の<see cref="PenStyle"/>に該当する<see cref="System.Windows.Media.DashStyle"/>を返します。
        /// </returns>
        public static System.Windows.Media.DashStyle ToDashStyle(this PenStyle style)
        {
            switch (style)
            {
                case PenStyle.Solid:
                    return System.Windows.Media.DashStyles.Solid;
                case PenStyle.Dot:
                    return System.Windows.Media.DashStyles.Dot;
                case PenStyle.Dash:
                    return System.Windows.Media.DashStyles.Dash;
                case PenStyle.DashDot:
                    return System.Windows.Media.DashStyles.DashDot;
                case PenStyle.DashDotDot:
                    return System.Windows.Media.DashStyles.DashDotDot;
                // Any value without a case, including values added to PenStyle later, is drawn
                // solid.
                default:
                    return System.Windows.Media.DashStyles.Solid;
            }
        }
    }
}
