/*
 * Returns a bottom offset of 45.0 for a Color board and 0.0 for every other board type.
 */
using System;
using System.Windows.Data;
using WpfApplicationFramework.View;
using WhiteBoard.Model.DrawingObject;

namespace WhiteBoard.View
{
    [ValueConversion(typeof(double), typeof(DrawingBoardType))]
    class MenuTabMoveBottomMarginValueConverter : ValueConverterBase
    {
        protected override object OnConvert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                // The 0.0 default covers every type other than Color, and a value that cannot be
                // cast also ends at 0.0 through the catch.
                double min = 0.0;
                if ((DrawingBoardType)value == DrawingBoardType.Color)
                {
                    min = 45.0;
                }
                return min;
            }
            catch(Exception)
            {
                return 0.0;
            }
        }
    }
}
