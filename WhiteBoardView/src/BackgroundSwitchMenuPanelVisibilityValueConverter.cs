/*
 * Combines a board type and a boolean flag and shows the bound element only when the board is
 * Color and the flag is true.
 */
using System;
using WhiteBoard.Model.DrawingObject;
using WpfApplicationFramework.View;
using System.Windows.Data;
using System.Windows;

namespace WhiteBoard.View
{
    [ValueConversion(typeof(object), typeof(Visibility))]
    class BackgroundSwitchMenuPanelVisibilityValueConverter : MultiValueConverterBase
    {
        protected override object OnConvert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // バインドエラー回避
            try
            {
                // values[0] must be the board type and values[1] the flag, in the binding's order;
                // if they are swapped, a cast fails and the element collapses.
                DrawingBoardType drawingBoardType = (DrawingBoardType)values[0];
                bool isBackgroundSwitchMenuPanelVisible = (bool)values[1];

                return drawingBoardType == DrawingBoardType.Color && isBackgroundSwitchMenuPanelVisible != false ? Visibility.Visible : Visibility.Collapsed;
            }
            catch (Exception)
            {
                // A failed cast, such as DependencyProperty.UnsetValue before both sources
                // resolve, collapses the element.
                return Visibility.Collapsed;
            }
        }
    }
}
