/*
 * Binding converter that ignores its input and returns a thumbnail item size from the screen
 * orientation: 216 by 132 when horizontal, otherwise 146 by 202.
 */
using System;
using System.Windows.Data;
using System.Windows;
using WpfApplicationFramework.View;
using System.Windows.Forms;

namespace WhiteBoard.View
{
    /// <summary>
    /// 画面が横に広い場合は高さが低くなり、縦が広い場合は幅が小さくなるように値変換をする
    /// </summary>
    [ValueConversion(typeof(Size), null)]
    class PageThumbnailItemSizeValueConverter : ValueConverterBase
    {
        protected override object OnConvert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The orientation is read at conversion time, so the result only changes when the
            // binding updates.
            var screenOrientation = SystemInformation.ScreenOrientation;

            if (screenOrientation.IsHorizontal())
            {
                return new Size(216, 132);

            }
            else
            {
                return new Size(146,202);
            }
        }
    }
}
