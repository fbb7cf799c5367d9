/*
 * Picks the recorder button image from a bool: Recorder2_M when true, Recorder_M when false.
 */
using System;
using System.Windows.Data;
using System.Windows.Media;
using WpfApplicationFramework.View;

namespace WhiteBoard.View
{
    /// <summary>
    /// 状態に応じてレコーダーボタンの画像を切り替える値コンバータ
    /// </summary>
    [ValueConversion(typeof(bool), typeof(ImageSource))]
    class PageThumbnailPanelRecorderButtonImageValueConverter : ValueConverterBase
    {
        /// <summary>
        /// 元の型から目的の型に値を変換します
        /// </summary>
        protected override object OnConvert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                var isActive = (bool)value;

                return isActive ? Resource.Image.Menu.Recorder2_M : Resource.Image.Menu.Recorder_M;
            }
            catch (Exception)
            {
                // A null or non-bool value fails the unboxing cast and gives null, leaving the
                // image with no source.
                return null;
            }
        }
    }
}
