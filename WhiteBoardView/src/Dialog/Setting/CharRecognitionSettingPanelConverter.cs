/*
 * Three WPF value converters for the recognition settings panel. The first turns an integer
 * Windows language ID into a localized language name, the second enables language selection for
 * any positive ID, and the third returns a System.Drawing font family's name in the application's
 * language. Each catches exceptions from bad input and falls back to null or false.
 */
using System;
using System.Drawing;
using System.Globalization;
using WhiteBoard.Model.Settings;
using WhiteBoard.View.Resource.String;
using WpfApplicationFramework.View;

namespace WhiteBoard.View.Dialog.Setting
{
    [System.Windows.Data.ValueConversion(typeof(int), typeof(string))]
    internal class LanguageNameValueConverter : ValueConverterBase
    {
        protected override object OnConvert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // A value that is not a boxed int throws here, and the catch returns null, so the
                // binding shows nothing.
                int languageID = (int)value;
                // This ID is checked before masking because 0x0804 & 0x3ff is 0x004, which no case
                // below matches, so it would otherwise give null.
                if (languageID == 0x0804)
                {
                    return Word.Language.Chinese;
                }

                // Masking keeps the low ten bits, the primary language, so regional variants share
                // one name: 0x0409 & 0x3ff = 0x09 gives English. Languages not listed give null.
                switch (languageID & 0x3ff)
                {
                    case 0x11:
                        return Word.Language.Japanese;
                    case 0x9:
                        return Word.Language.English;
                    case 0xc:
                        return Word.Language.French;
                    case 0xa:
                        return Word.Language.Spanish;
                    case 0x7:
                        return Word.Language.German;
                    case 0x19:
                        return Word.Language.Russian;
                    case 0x10:
                        return Word.Language.Italian;
                    default:
                        return null;
                }
            }
            catch (Exception)
            {
                return null;
            }
        }
    }

    [System.Windows.Data.ValueConversion(typeof(int), typeof(string))]
    internal class LanguageSelectionEnabledValueConverter : ValueConverterBase
    {
        protected override object OnConvert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // Zero, negative and non-int values all disable selection.
                return ((int)value) > 0;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }

    [System.Windows.Data.ValueConversion(typeof(FontFamily), typeof(string))]
    internal class FontFamilyNameValueConverter : ValueConverterBase
    {
        protected override object OnConvert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                FontFamily fontFamily = (FontFamily)value;
                int appLanguageId = SettingModel.AppProperties.General.AppLocaleID;
                // Only the primary-language bits of the app locale are passed to GetName, so the
                // name comes back in the app's language whatever its region.
                return fontFamily.GetName(appLanguageId & 0x3ff);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
