/*
 * Maps a DrawingMenuType to a Visibility: Legacy collapses the image import button, and every
 * other value shows it. A null or non-enum value makes the unboxing throw, and the result is then
 * Collapsed.
 */
using System;
using System.Windows;
using System.Windows.Data;
using WhiteBoard.Model.Settings;
using WpfApplicationFramework.View;

namespace WhiteBoard.View.Menu
{
    [ValueConversion(typeof(DrawingMenuType), typeof(Visibility))]
    class ImageImportButtonVisibilityValueConverter : ValueConverterBase
    {
        protected override object OnConvert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                var type = (DrawingMenuType)value;
                return type == DrawingMenuType.Legacy ?
                    Visibility.Collapsed : Visibility.Visible;
            }
            catch (Exception)
            {
                return Visibility.Collapsed;
            }
        }
    }
}
