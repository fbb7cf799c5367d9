/*
 * Maps a System.Drawing.FontFamily to a WPF FontFamily in two steps. FontFamilyNameValueConverter
 * first gets the locale-specific name, and the WPF family is then built from that name. Names in a
 * fixed set of symbol fonts map to null, and so does any failure.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using WhiteBoard.Model.Settings;
using WpfApplicationFramework.View;
using System.Collections.Generic;

namespace WhiteBoard.View.Dialog
{
    [ValueConversion(typeof(System.Drawing.FontFamily), typeof(System.Windows.Media.FontFamily))]
    class FontFamilyValueConverter : ValueConverterBase
    {
        #region Members

        /// <summary>
        /// Looked up with the default case-sensitive string comparer against the localized name, so
        /// a listed font is filtered only when its name in the app language matches exactly.
        /// </summary>
        readonly HashSet<string> _ignoreFontFamilyNames;

        #endregion

        #region Constructor

        public FontFamilyValueConverter()
        {
            this._ignoreFontFamilyNames = new HashSet<string>(new[]
            { 
                "Bookshelf Symbol 7", 
                "Marlett", 
                "MS Outlook", 
                "MS Reference Specialty", 
                "MT Extra", 
                "Webdings", 
                "Wingdings", 
                "Wingdings 2", 
                "Wingdings 3",
            });
        }

        #endregion

        #region Methods

        protected override object OnConvert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                var fontFamilyNameValueConverter = new FontFamilyNameValueConverter();
                // A null name passes the Contains check, and the WPF FontFamily constructor then
                // throws on it; the catch turns that into null.
                var fontFamilyName = (string)fontFamilyNameValueConverter.Convert(value, targetType, parameter, culture);
                if (!this._ignoreFontFamilyNames.Contains(fontFamilyName))
                {
                    return new System.Windows.Media.FontFamily(fontFamilyName);
                }
                return null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        #endregion
    }
}
