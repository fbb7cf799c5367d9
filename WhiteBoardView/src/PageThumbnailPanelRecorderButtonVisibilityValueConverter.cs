/*
 * Maps a bool to the recorder button's Visibility: Visible for true, Collapsed for false.
 */
using System;
using System.Windows;
using System.Windows.Data;
using WpfApplicationFramework.View;

namespace WhiteBoard.View
{
    /// <summary>
    /// true の時のみレコーダーボタンのVisibilityをVisibleにし、それ以外はCollapsedにする値コンバータ
    /// </summary>
    [ValueConversion(typeof(bool), typeof(Visibility))]
    class PageThumbnailPanelRecorderButtonVisibilityValueConverter : ValueConverterBase
    {
        /// <summary>
        /// 元の型から目的の型に値を変換します
        /// </summary>
        protected override object OnConvert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                return (bool)value ? Visibility.Visible : Visibility.Collapsed;
            }
            catch (Exception)
            {
                // Null or a non-bool value fails the cast and collapses the button, the same
                // result as false.
                return Visibility.Collapsed;
            }
        }
    }
}
