/*
 * Converts a drawing board type to the thumbnail panel header's Visibility, showing the header
 * only for Color.
 */
using System;
using System.Windows;
using System.Windows.Data;
using WhiteBoard.Model.DrawingObject;
using WpfApplicationFramework.View;

namespace WhiteBoard.View
{
    /// <summary>
    /// 画板モードが Color の時のみPageThumbnailPanelのヘッダーのVisibilityをVisibleにし、それ以外はHiddenにする値コンバータ
    /// </summary>
    [ValueConversion(typeof(DrawingBoardType), typeof(Visibility))]
    class PageThumbnailPanelHeaderVisibilityValueConverter : ValueConverterBase
    {
        /// <summary>
        /// 元の型から目的の型に値を変換します
        /// </summary>
        protected override object OnConvert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                var drawingType = (DrawingBoardType)value;

                // Every other board type hides the header while keeping its layout space.
                return drawingType == DrawingBoardType.Color? Visibility.Visible : Visibility.Hidden;
            }
            catch (Exception)
            {
                // A null or non-DrawingBoardType value fails the unboxing cast and also yields
                // Hidden.
                return Visibility.Hidden;
            }
        }
    }
}
