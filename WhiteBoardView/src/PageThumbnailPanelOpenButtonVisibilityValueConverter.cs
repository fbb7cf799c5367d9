/*
 * Converts a thumbnail view type to the open button's Visibility, so the button appears only when
 * the view type is None.
 */
using System;
using System.Windows;
using System.Windows.Data;
using WpfApplicationFramework.View;

namespace WhiteBoard.View
{
    /// <summary>
    /// サムネイル表示が None の時のみ開くボタンのVisibilityをVisibleにし、それ以外はCollapsedにする値コンバータ
    /// </summary>
    [ValueConversion(typeof(PageThumbnailViewType), typeof(Visibility))]
    class PageThumbnailPanelOpenButtonVisibilityValueConverter : ValueConverterBase
    {
        /// <summary>
        /// 元の型から目的の型に値を変換します
        /// </summary>
        protected override object OnConvert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                var viewType = (PageThumbnailViewType)value;

                // Collapsed removes the button from layout, unlike the Hidden used by the header
                // and list converters.
                return viewType == PageThumbnailViewType.None ? Visibility.Visible : Visibility.Collapsed;
            }
            catch (Exception)
            {
                // A null or mistyped value fails the cast and collapses the button.
                return Visibility.Collapsed;
            }
        }
    }
}
