/*
 * Converts between the WPF colour (System.Windows.Media.Color), the System.Drawing colour and the
 * Win32 COLORREF (0x00BBGGRR, alpha dropped).
 */
namespace WpfApplicationFramework
{
    public static class ColorExtensions
    {
        public static System.Drawing.Color ToDrawingColor(this System.Windows.Media.Color color)
        {
            return System.Drawing.Color.FromArgb(color.A, color.R, color.G, color.B);
        }

        public static int ToWin32Color(this System.Drawing.Color color)
        {
            return color.R | (color.G << 8) | (color.B << 16);
        }

        public static System.Windows.Media.Color ToMediaColor(this System.Drawing.Color color)
        {
            return System.Windows.Media.Color.FromArgb(color.A, color.R, color.G, color.B);
        }
    }
}
