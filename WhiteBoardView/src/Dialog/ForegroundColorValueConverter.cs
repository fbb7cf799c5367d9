/*
 * Maps a bool to a text brush in the settings dialog: true gives black and false gives gray, so
 * entries bound to false appear dimmed.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;
using WpfApplicationFramework.View;

namespace WhiteBoard.View.Dialog
{
    [ValueConversion(typeof(bool), typeof(Brush))]
    class ForegroundColorValueConverter : ValueConverterBase
    {
        protected override object OnConvert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                bool b = (bool)value;
                if (b)
                {
                    return Brushes.Black;
                }
                else
                {
                    return Brushes.Gray;
                }
            }
            catch (Exception)
            {
            }
            // A null or non-bool value fails the cast and also gets black, the same as true.
            return Brushes.Black;
        }
    }
}
