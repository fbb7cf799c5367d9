/*
 * Always enables the bound button: the input value is ignored and true is returned.
 */
using System;
using WpfApplicationFramework.View;
using System.Windows.Data;
using WhiteBoard.Model.DrawingObject;
using System.Windows;






namespace WhiteBoard.View.Menu
{
    [ValueConversion(typeof(DrawingBoardType), typeof(bool))]
    class PointerNoneButtonEnableValueConverter : ValueConverterBase
    {
        protected override object OnConvert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // バインドエラー回避
            try
            {
                // The result is true for every board type, including null or UnsetValue.
                return true;
            }
            catch(Exception)
            {
                return false;
            }
        }
    }
}
