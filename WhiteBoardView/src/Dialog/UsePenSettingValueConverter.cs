/*
 * Gives a two-way bool view of a PenButtonExtensionType for a checkbox: any value other than None
 * reads as checked.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using WhiteBoard.Model.Settings;
using WpfApplicationFramework.View;

namespace WhiteBoard.View.Dialog
{
    [ValueConversion(typeof(PenButtonExtensionType), typeof(bool))]
    class UsePenSettingValueConverter : ValueConverterBase
    {
        protected override object OnConvert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                return ((PenButtonExtensionType)value != PenButtonExtensionType.None) ? true : false;
            }
            catch (Exception)
            {
            }
            return false;
        }

        protected override object OnConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // Checking always sets ColorSetting rather than restoring an earlier choice, so
                // unchecking and rechecking turns ZoomIn into ColorSetting; unchecking gives None.
                return (((bool)value) == true) ? PenButtonExtensionType.ColorSetting : PenButtonExtensionType.None;
            }
            catch (Exception)
            {
            }
            // A null or non-bool value coming back falls back to None.
            return PenButtonExtensionType.None;
        }
    }
}
