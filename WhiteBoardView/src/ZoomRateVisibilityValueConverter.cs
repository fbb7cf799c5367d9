/*
 * Combines a board type and a zoom factor and shows the bound element only on a Color board whose
 * zoom is not 100 percent.
 */
using System;
using WpfApplicationFramework.View;
using System.Windows.Data;
using System.Windows;
using WhiteBoard.Model.DrawingObject;

namespace WhiteBoard.View
{
    [ValueConversion(typeof(object[]), typeof(Visibility))]
    class ZoomRateVisibilityValueConverter : MultiValueConverterBase
    {
        protected override object OnConvert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // バインドエラー回避
            try
            {
                // UnsetValue is checked first because a multi-binding passes it while a source is
                // unresolved, and casting it would throw.
                if (values[0] == DependencyProperty.UnsetValue ||
                    values[1] == DependencyProperty.UnsetValue || 
                    (DrawingBoardType)values[0] != DrawingBoardType.Color)
                {
                    return Visibility.Collapsed;
                }

                // The factor is truncated to a whole percent, so 1.0 and 1.005 both give 100 and
                // stay collapsed, while 1.5 gives 150 and shows.
                int ratioValue = (int)((double)values[1] * 100);
                return ratioValue != 100 ? Visibility.Visible : Visibility.Collapsed;
            }
            catch (Exception)
            {
                return Visibility.Collapsed;
            }
        }
    }
}
