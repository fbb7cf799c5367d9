/*
 * Chooses the keyboard button image from a bool: true gives Resource.Image.Button.Keyboard and
 * false gives Keyboard_d. A null or non-bool value makes the cast throw, and the converter then
 * returns null so the binding shows no image.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;
using WpfApplicationFramework.View;

namespace WhiteBoard.View.Dialog
{
    [ValueConversion(typeof(bool), typeof(ImageSource))]
    class SoftwareKeyboardButtonImageValueConverter : ValueConverterBase
    {
        protected override object OnConvert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                if ((bool)value)
                {
                    return Resource.Image.Button.Keyboard;
                }
                else
                {
                    return Resource.Image.Button.Keyboard_d;
                }
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
