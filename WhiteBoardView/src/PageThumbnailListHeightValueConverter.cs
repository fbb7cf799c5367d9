/*
 * Binding converter that ignores its input and returns the thumbnail list height for the current
 * screen orientation: 190 when horizontal, 260 otherwise.
 */
using System;
using System.Windows.Data;
using System.Windows;
using WpfApplicationFramework.View;
using System.Windows.Forms;

namespace WhiteBoard.View
{
    [ValueConversion(typeof(double), null)]
    class PageThumbnailListHeightValueConverter : ValueConverterBase
    {
        private const int headerHeight = 45;

        protected override object OnConvert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var screenOrientation = SystemInformation.ScreenOrientation;

            if (screenOrientation.IsHorizontal())
            {
                // Returned as double literals, the type named in the ValueConversion attribute.
                return 190d;
            }
            else
            {
                return 260d;
            }
        }
    }
}
