/*
 * Shows a bound element only when the board type is Desktop; other types and values that cannot be
 * cast give Hidden.
 */
using System;
using System.Windows.Data;
using WpfApplicationFramework.View;
using WhiteBoard.Model.DrawingObject;
using System.Windows;

namespace WhiteBoard.View
{
    [ValueConversion(typeof(DrawingBoardType), typeof(Visibility))]
    class DesktopMenuVisibilityValueConverter : ValueConverterBase
    {
        protected override object OnConvert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                DrawingBoardType type = (DrawingBoardType)value;
                // Hidden, unlike Collapsed, keeps the element's layout space, so the surrounding
                // layout does not shift when the board type changes.
                return type == DrawingBoardType.Desktop ? Visibility.Visible : Visibility.Hidden;
            }
            catch (Exception)
            {
                return Visibility.Hidden;
            }
        }
    }
}
