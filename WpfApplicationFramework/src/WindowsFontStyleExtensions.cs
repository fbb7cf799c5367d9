/*
 * Maps a WPF FontStyle to System.Drawing.FontStyle; only Italic carries over, so Oblique and
 * Normal both become Regular.
 */
using System.Windows;
using System.Drawing;

namespace WpfApplicationFramework
{
    public static class WindowsFontStyleExtensions
    {
        public static System.Drawing.FontStyle ToDrawingFontStyle(this System.Windows.FontStyle style)
        {
            // FontStyleとSystem.Drawing.FontStyleの単純な変換
            if (style == FontStyles.Italic)
                return System.Drawing.FontStyle.Italic;
            else
                return System.Drawing.FontStyle.Regular;
        }
    }
}
