/*
 * Converts a bool into a text menu button's foreground: false yields the configurable Brush
 * property, true yields black, and a value that isn't a bool yields null.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;
using WpfApplicationFramework.View;

namespace WhiteBoard.View.Menu
{
    [ValueConversion(typeof(bool), typeof(Brush))]
    internal class TextMenuButtonForegroundBrushValueConverter : ValueConverterBase
    {
        public Brush Brush { get; set; }

        protected override object OnConvert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                bool b = (bool)value;
                if (!b)
                {
                    return Brush;
                }
                else
                {
                    // A new brush instance is created on every true conversion.
                    return new SolidColorBrush(Colors.Black);
                }
            }
            catch (Exception)
            {
            }
            // Reached only when the cast throws, for example on null.
            return null;
        }
    }
}
