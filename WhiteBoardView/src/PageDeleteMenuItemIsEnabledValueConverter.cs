/*
 * Converts a page count into the enabled state of the page delete menu item. The result is true
 * only when there is more than one page, so a count of 1 gives false and a count of 2 gives true.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using WpfApplicationFramework.View;

namespace WhiteBoard.View
{
	/// <summary>
	/// ページ削除メニュー項目の使用状態への変換コンバーター。
	/// </summary>
    [System.Windows.Data.ValueConversion(typeof(object[]), typeof(System.Windows.Visibility))]
    class PageDeleteMenuItemIsEnabledValueConverter : ValueConverterBase
	{
		/// <summary>
        /// ページ削除メニュー項目の使用状態へ変換します。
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
				// A null or non-int value fails the unboxing cast, and the catch turns that
				// failure into false (disabled).
				var pageCount = (int)value;
				return 1 < pageCount;
			}
			catch (Exception)
			{
				return false;
			}
		}
	}
}
