/*
 * Maps the drawing menu type to a pointer button size: Simple gives ExtraLarge, while SimpleS and
 * Detail give Large.
 */
using System;
using WpfApplicationFramework.View;
using System.Windows.Data;
using WhiteBoard.Model.Settings;
using WhiteBoard.Model.DrawingObject;
using System.Windows;






namespace WhiteBoard.View.Menu
{
    [ValueConversion(typeof(MenuButtonSizeType), typeof(DrawingMenuType))]
    class PointerMenuButtonSizeTypeValueConverter : ValueConverterBase
    {
        protected override object OnConvert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // バインドエラー回避
            try
            {
                DrawingMenuType type = (DrawingMenuType)value;
                switch (type)
                {
                    case DrawingMenuType.Simple: return MenuButtonSizeType.ExtraLarge;
                    case DrawingMenuType.SimpleS: return MenuButtonSizeType.Large;
                    case DrawingMenuType.Detail: return MenuButtonSizeType.Large;
                    // A menu type not listed above throws here, so the catch turns it into None,
                    // the same result as a failed cast.
                    default: throw new ArgumentException();
                }
            }
            catch (Exception)
            {
                // None covers both bad input and unlisted types, so the binding receives a size
                // value instead of an error.
                return MenuButtonSizeType.None;
            }
        }
    }
}
