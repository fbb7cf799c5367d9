/*
 * Shows a zero-based page index as a one-based number, so index 0 displays as "1" and index 4 as
 * "5".
 */
using System;
using System.Windows.Data;
using WpfApplicationFramework.View;

namespace WhiteBoard.View.Menu
{
    [ValueConversion(typeof(int), typeof(string))]
    class PageNumberValueConverter : ValueConverterBase
    {
        protected override object OnConvert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                return string.Format("{0}", (int)value + 1);
            }
            catch (Exception)
            {
                // A null or non-int value fails the cast and shows nothing.
                return null;
            }
        }
    }
}
