/*
 * Turns a System.Drawing.FontFamily into its name in the language taken from the application's
 * locale setting. Any failure, such as a null or non-FontFamily value, yields null instead of an
 * exception.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using WhiteBoard.Model.Settings;
using WpfApplicationFramework.View;


namespace WhiteBoard.View.Dialog
{
    [ValueConversion(typeof(FontFamily), typeof(string))]
    class FontFamilyNameValueConverter : ValueConverterBase
    {
        protected override object OnConvert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                var fontFamily = (FontFamily) value;
                var localeID = SettingModel.AppProperties.General.AppLocaleID;
                // Only the low ten bits of the locale ID are passed to GetName; for example 0x0411
                // & 0x3FF gives 0x011.
                return fontFamily.GetName(localeID & 0x3FF);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
