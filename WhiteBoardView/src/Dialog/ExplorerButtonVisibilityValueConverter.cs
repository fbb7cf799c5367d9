/*
 * Shows a button only when the bound file path string is non-empty.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace WhiteBoard.View.Dialog
{
    /// <summary>
    /// ボタン表示状態⇒<see cref="Visibility"/>の変換クラスです。
    /// </summary>
    [ValueConversion(typeof(MessageBoxImage), typeof(ImageSource))]
    internal class ExplorerButtonVisibilityValueConverter : WpfApplicationFramework.View.ValueConverterBase
    {
        protected override object OnConvert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                string file = (string)value;
                // Null or empty gives Hidden, which still reserves layout space, unlike Collapsed.
                return (!string.IsNullOrEmpty(file)) ? Visibility.Visible : Visibility.Hidden;
            }
            catch (Exception)
            {
                // A value that is not a string also hides the button.
                return Visibility.Hidden;
            }
        }
    }
}
