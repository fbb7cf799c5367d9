/*
 * Holds two converters for the thickness submenu. The first turns a bool into a marker thickness
 * of 3 when true and 2 otherwise. The second maps the drawing menu layout type to the size class
 * of the submenu buttons, so each layout gets its own button size.
 */
using System.Windows;
using System.Windows.Data;
using System.Globalization;
using WhiteBoard.Model.Settings;
using WpfApplicationFramework.View;

namespace WhiteBoard.View.Menu
{
    [ValueConversion(typeof(bool), typeof(double))]
    class MarkerThicknessCudStyleConverter : ValueConverterBase
    {
        protected override object OnConvert(object value, System.Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // A null or non-bool value fails the cast and falls back to 2, the same as false.
                return (bool)value ? 3d : 2d;
            }
            catch (System.Exception)
            {
                return 2d;
            }
        }
    }
    [ValueConversion(typeof(MenuButtonSizeType), typeof(DrawingMenuType))]
    class ThicknessSubMenuButtonSizeTypeValueConverter : ValueConverterBase
    {
        protected override object OnConvert(object value, System.Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                var drawingMenuType = (DrawingMenuType)value;
                // Simple maps to ExtraLarge and SimpleS to Large, while Detail, Legacy and any
                // other value map to Medium.
                switch (drawingMenuType)
                {
                    case DrawingMenuType.Simple:
                        return MenuButtonSizeType.ExtraLarge;
                    case DrawingMenuType.SimpleS:
                         return MenuButtonSizeType.Large;
                    case DrawingMenuType.Detail:
                    case DrawingMenuType.Legacy:
                    default:
                        return MenuButtonSizeType.Medium;
                }
            }
            catch (System.Exception)
            {
                // A value that is not a DrawingMenuType also gives Medium.
                return MenuButtonSizeType.Medium;
            }

        }
    }
}
