/*
 * Converts a drawing board type to Visibility, hiding the thumbnail list in Desktop mode and
 * showing it for every other type.
 */
using System;
using System.Windows;
using System.Windows.Data;
using WhiteBoard.Model.DrawingObject;
using WhiteBoard.Model.Settings;
using WpfApplicationFramework.View;

namespace WhiteBoard.View
{
    /// <summary>
    /// 画板モードがデスクトップモードである場合はPageThumbnailListのVisibilityをHiddenにし、それ以外はVisibleにする値コンバータ
    /// </summary>
    [ValueConversion(typeof(PageThumbnailViewType), typeof(Visibility))]
    class PageThumbnailListVisibilityValueConverter : ValueConverterBase
    {
        /// <summary>
        /// 元の型から目的の型に値を変換します
        /// </summary>
        protected override object OnConvert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                var drawingType = (DrawingBoardType)value;

                if(drawingType == DrawingBoardType.Desktop)
                {
                    // Hidden, unlike Collapsed, keeps the list's layout space.
                    return Visibility.Hidden;
                }
                else
                {
                    return Visibility.Visible;
                }
            }
            catch (Exception)
            {
                // Null, or a value of another type, fails the unboxing cast and is treated like
                // Desktop, hiding the list.
                return Visibility.Hidden;    
            }
        }
    }
}
