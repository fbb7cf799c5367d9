/*
 * Formats a tick count as hours:minutes:seconds, folding whole days into the hour figure.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Controls;

namespace WhiteBoard.View.Dialog
{
    [ValueConversion(typeof(Boolean), typeof(Visibility))]
    class TimeToFormatValueConverter : WpfApplicationFramework.View.ValueConverterBase
    {
        protected override Object OnConvert(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                TimeSpan ts = TimeSpan.FromTicks((long)value);
                // Example: 1 day 2 h 3 min 4 s gives 26:03:04; a value that is not a long falls
                // back to 0:00:00.
                return String.Format("{0}:{1:D2}:{2:D2}", ts.Hours + ts.Days * 24, ts.Minutes, ts.Seconds);
            }
            catch (Exception)
            {
                return String.Format("0:00:00");
            }
        }
    }
}
