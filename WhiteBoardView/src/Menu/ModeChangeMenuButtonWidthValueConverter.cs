/*
 * A multi-binding converter that gives a mode button's width from the size class in values[0] and
 * the mode in values[1]. The widths match the height converter except at ExtraLarge.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Globalization;
using WpfApplicationFramework.View;

namespace WhiteBoard.View.Menu
{
    [ValueConversion(typeof(MenuButtonSizeType), typeof(double))]
    class ModeChangeMenuButtonWidthValueConverter : MultiValueConverterBase
    {
        protected override object OnConvert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // Fewer than two values, or values of the wrong types, throw here and fall through
                // to the catch, which returns 40.
                var type = (MenuButtonSizeType)values[0];
                var changeType = (ModeChangeType)values[1];
                switch (type)
                {
                    case MenuButtonSizeType.ExtraLarge:
                        // At ExtraLarge, the PowerPoint button is one pixel wider than the others:
                        // 54 instead of 53.
                        return changeType == ModeChangeType.PowerPoint ? 54d : 53d;
                    case MenuButtonSizeType.Medium:
                    case MenuButtonSizeType.Large:
                        return 40d;
                    case MenuButtonSizeType.Small:
                        return 20d;
                    default:
                        return 40d;
                }
            }
            catch (Exception)
            {
                return 40d;
            }
        }
    }
}
