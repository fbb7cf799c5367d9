/*
 * Binding converter that turns a file path into list text: an empty path becomes the localized
 * new-file label, and any other path becomes its file name.
 */
using System;
using System.Windows.Data;
using System.Windows;
using WpfApplicationFramework.View;

namespace WhiteBoard.View.Menu
{
    [ValueConversion(typeof(string), typeof(string))]
    class FileListItemTextValueConverter : ValueConverterBase
    {
        protected override object OnConvert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                var path = (string)value;

                // Null skips this branch and reaches GetFileName, which returns null for null;
                // C:\Slides\a.pptx yields a.pptx.
                if (path != null && path.Length == 0)
                {
                    return Resource.String.Menu.PowerPoint.NewFileOpen;
                }
                else
                {
                    return System.IO.Path.GetFileName(path);
                }

            }
            catch (Exception)
            {
                // Any exception, such as a non-string value failing the cast, yields null.
                return null;
            }
        }
    }
}
