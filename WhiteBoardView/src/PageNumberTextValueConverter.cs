/*
 * Builds a page counter from a zero-based current index and a page count, so values 0 and 5 give
 * "1/5".
 */
using System;
using WpfApplicationFramework.View;
using System.Windows.Data;

namespace WhiteBoard.View
{
    [ValueConversion(typeof(double), typeof(string))]
    class PageNumberTextValueConverter : MultiValueConverterBase
    {
        protected override object OnConvert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // バインドエラー回避
            try
            {
                int current = (int)values[0];
                int max = (int)values[1];
                return string.Format("{0}/{1}", current + 1, max);
            }
            catch(Exception)
            {
                // A value that is missing or not an int, including one from an unresolved binding,
                // shows this placeholder instead.
                return "---/---";
            }
        }
    }
}
