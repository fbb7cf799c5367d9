/*
 * Shows a bound element only when the board type is Color and collapses it for every other type.
 */
using System;
using WhiteBoard.Model.DrawingObject;
using WpfApplicationFramework.View;
using System.Windows.Data;
using System.Windows;

namespace WhiteBoard.View
{
    [ValueConversion(typeof(DrawingBoardType), typeof(Visibility))]
    class MenuVisibilityValueConverter : ValueConverterBase
    {
        protected override object OnConvert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                DrawingBoardType type = (DrawingBoardType)value;
                return type == DrawingBoardType.Color ? Visibility.Visible : Visibility.Collapsed;
            }
            catch(Exception)
            {
                // A failed cast, such as a null or non-DrawingBoardType value while a binding is
                // still resolving, lands here, so the element stays collapsed instead of raising a
                // binding error.
                return Visibility.Collapsed;
            }
        }
    }
}
