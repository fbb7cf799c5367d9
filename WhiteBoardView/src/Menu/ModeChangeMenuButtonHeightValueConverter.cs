/*
 * Converts a MenuButtonSizeType to a button height in pixels: ExtraLarge is 50, Medium and Large
 * are 40, and Small is 20. Any other enum value falls back to 40.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Globalization;
using WpfApplicationFramework.View;

namespace WhiteBoard.View.Menu
{
    [ValueConversion(typeof(MenuButtonSizeType), typeof(double))]
    class ModeChangeMenuButtonHeightValueConverter : ValueConverterBase
    {
        protected override object OnConvert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // A null value or one of another type fails the cast and reaches the catch, which
                // also returns 40.
                switch ((MenuButtonSizeType)value)
                {
                    case MenuButtonSizeType.ExtraLarge:
                        return  50d;
                    case MenuButtonSizeType.Medium:
                    case MenuButtonSizeType.Large:
                        return  40d;
                    case MenuButtonSizeType.Small:
                        return  20d;
                    default:
                    return  40d;
                }
            }
            catch (Exception)
            {
                return  40d;
            }
        }
    }
}
