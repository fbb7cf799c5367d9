/*
 * Always returns Visible whatever the bound value, so the element is shown for every board type.
 */
using System;
using WpfApplicationFramework.View;
using System.Windows.Data;
using WhiteBoard.Model.DrawingObject;
using System.Windows;

namespace WhiteBoard.View.Menu
{
    [ValueConversion(typeof(DrawingBoardType), typeof(bool))]
    class PointerNoneButtonVisibilityValueConverter : ValueConverterBase
    {
        protected override object OnConvert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // バインドエラー回避
            try
            {
                // Null or UnsetValue inputs also give Visible, since the value is never read.
                return Visibility.Visible;
            }
            catch (Exception)
            {
                return Visibility.Collapsed;
            }
        }
    }
}
