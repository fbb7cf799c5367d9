/*
 * Sizes the simple menu's buttons from the drawing menu type: Simple gives ExtraLarge and every
 * other type gives Large.
 */
using System;
using WpfApplicationFramework.View;
using System.Windows.Data;
using WhiteBoard.Model.Settings;
using System.Windows;





namespace WhiteBoard.View.Menu
{
    [ValueConversion(typeof(MenuButtonSizeType), typeof(DrawingMenuType))]
    class SimpleDrawingMenuButtonSizeTypeValueConverter : ValueConverterBase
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
                    // Unlike the pointer size converter, an unlisted type falls back to Large
                    // rather than None.
                    default: return MenuButtonSizeType.Large;
                }
            }
            catch (Exception)
            {
                // A failed cast also gives Large, so the buttons keep a usable size while the
                // binding resolves.
                return MenuButtonSizeType.Large;
            }
        }
    }
}
