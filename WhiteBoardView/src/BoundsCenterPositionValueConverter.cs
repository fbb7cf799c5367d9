/*
 * Turns a Rect into the X or Y coordinate of its centre, choosing the axis from the converter
 * parameter.
 */
using System;
using System.Windows.Data;
using WpfApplicationFramework.View;
using WhiteBoard.Model.DrawingObject;
using System.Windows;

namespace WhiteBoard.View
{
    [ValueConversion(typeof(Rect), typeof(double))]
    class BoundsCenterPositionValueConverter : ValueConverterBase
    {
        protected override object OnConvert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                Rect rect = (Rect)value;
                string parm = (parameter as string);
                // The parameter is compared case-insensitively, so "x" works as well as "X"; for
                // example, Rect(10, 20, 100, 40) gives 60 for X and 40 for Y.
                if (string.Compare(parm, "X", true) == 0)
                {
                    return rect.Left + rect.Width / 2;
                }
                else if (string.Compare(parm, "Y", true) == 0)
                {
                    return rect.Top + rect.Height / 2;
                }
                // Any other or missing parameter gives 0.0, and so does a value that is not a
                // Rect.
                return 0.0;
            }
            catch(Exception)
            {
                return 0.0;
            }
        }
    }
}
