/*
 * Maps a Boolean minimized flag to a WindowState, and a WindowState back to a Boolean.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Controls;

namespace WhiteBoard.View.Dialog
{
    [ValueConversion(typeof(WindowState), typeof(Boolean))]
    class RecorderMinimizedValueConverter : WpfApplicationFramework.View.ValueConverterBase
    {
        protected override Object OnConvert(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                // true gives Minimized and false gives Normal; a non-Boolean value falls to the
                // catch.
                return (bool)value ? WindowState.Minimized : WindowState.Normal;
            }
            catch (Exception)
            {
                return false;
            }
        }

        protected override object OnConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                // Only Minimized reads back as true; Normal and Maximized give false.
                return (WindowState)value == WindowState.Minimized;
            }
            catch (Exception)
            {
                return WindowState.Normal;
            }
        }        
    }
}
