/*
 * Formats a font size for display: a whole number prints without decimals and a fractional size
 * prints with one decimal place, so 12.0 gives "12" and 10.26 gives "10.3".
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using WhiteBoard.Model.Settings;
using WpfApplicationFramework.View;

namespace WhiteBoard.View.Dialog
{
    [ValueConversion(typeof(double), typeof(string))]
    class FontSizeStringValueConverter : ValueConverterBase
    {
        protected override object OnConvert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                var fontSize = (double) value;
                // string.Format without a provider uses the current culture, not the culture
                // argument, for the decimal separator. A non-double value throws on the cast and
                // yields null.
                if (fontSize % 1 != 0)
                    return string.Format("{0:F1}", fontSize);
                else
                    return ((int) fontSize).ToString();
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
