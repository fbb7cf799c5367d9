/*
 * Turns a color and a template ID from a multi-binding into a brush. Any color other than
 * Transparent becomes a solid brush of that color. Transparent instead selects an image brush for
 * template IDs 0 to 3 or 100, and any other ID gives null.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

using Image = WhiteBoard.View.Resource.Image;

using WpfApplicationFramework.View;

namespace WhiteBoard.View.Menu
{
    [ValueConversion(typeof(object[]), typeof(ImageSource))]
    internal class BackgroundMenuButtonImageValueConverter : MultiValueConverterBase
    {
        protected override object OnConvert(
            object[] values,
            Type targetType, 
            object parameter, 
            CultureInfo culture)
        {
            try
            {
                // values must hold a Color at index 0 and an int at index 1. A missing entry, a
                // null or another type throws, and the catch returns null.
                var color = (Color)values[0];
                var templateID = (int)values[1];

                // The comparison is exact, so a zero-alpha color whose other channels differ from
                // Transparent still gets a solid brush.
                if (color == Colors.Transparent)
                {
                    switch ((int)templateID)
                    {
                        case 0:
                            return new ImageBrush(Image.Menu.BgdTransparent_M);
                        case 1:
                            return new ImageBrush(Image.Menu.BgdTemplate1_M);
                        case 2:
                            return new ImageBrush(Image.Menu.BgdTemplate2_M);
                        case 3:
                            return new ImageBrush(Image.Menu.BgdTemplate3_M);
                        case 100:
                            return new ImageBrush(Image.Menu.Desktop_M);
                        default:
                            return null;
                    }
                }
                else
                {
                    return new SolidColorBrush(color);
                }
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
