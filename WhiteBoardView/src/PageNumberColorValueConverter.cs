/*
 * Maps a page's selected flag to the brush for its page number: black when selected and white
 * otherwise. A new SolidColorBrush is created on every conversion.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;
using WpfApplicationFramework.View;

namespace WhiteBoard.View
{
	/// <summary>
    /// ページ番号の色に変換するコンバーター。
	/// </summary>
    [System.Windows.Data.ValueConversion(typeof(bool), typeof(Brush))]
    class PageNumberColorValueConverter : ValueConverterBase
	{
		/// <summary>
        /// ページ番号の色に変換します。
		/// </summary>
		/// <param name="value">変換される値</param>
		/// <param name="targetType">結果の型</param>
		/// <param name="parameter">変換パラメータ</param>
		/// <param name="culture">カルチャ情報</param>
		/// <returns>変換された値</returns>
		protected override object OnConvert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			try
			{
				var isSelected = (bool)value;
				return new SolidColorBrush(isSelected ? Colors.Black : Colors.White);
			}
			catch (Exception)
			{
				// A null or non-bool value fails the cast, so no brush is returned.
				return null;
			}
		}
	}
}
