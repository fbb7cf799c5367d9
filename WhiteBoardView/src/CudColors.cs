/*
 * Holds one fixed, fully opaque yellow with RGB 255, 235, 0, assigned once in the static
 * constructor and read-only from outside.
 */
using System.Windows.Media;

namespace WhiteBoard.View
{
    /// <summary>
    ///  CUD色  http://jfly.iam.u-tokyo.ac.jp/color/index.html をRGB値で指定
    /// </summary>
    internal sealed class CudColors
    {
        static CudColors()
        {
            Yellow = Color.FromArgb(255, 255, 235, 0);
        }

        public static Color Yellow { get; private set; }
    }
}
