/*
 * Formats a zoom factor as a whole-percent label, truncating rather than rounding: 1.25 becomes
 * "125 %" and 0.999 becomes "99 %".
 */
using System;
using System.Windows.Data;
using WpfApplicationFramework.View;

namespace WhiteBoard.View
{
    [ValueConversion(typeof(double), typeof(string))]
    class ZoomRateTextValueConverter : ValueConverterBase
    {
        protected override object OnConvert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // バインドエラー回避
            try
            {
                return string.Format("{0} %", (int)((double)value * 100));
            }
            catch (Exception)
            {
                // A value that is not a double returns null, which leaves the bound text empty.
                return null;
            }
        }
    }
}
