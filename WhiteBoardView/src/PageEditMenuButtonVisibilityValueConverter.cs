/*
 * Combines three bound booleans into the visibility of a page's edit menu button. The button is
 * Visible only when it is enabled, the pointer is over it and the page is not selected. In every
 * other case, including bad input, it is Collapsed.
 */
using System;
using System.Globalization;
using System.Windows;
using WpfApplicationFramework.View;

namespace WhiteBoard.View
{
	/// <summary>
	/// ページ編集メニューボタンの表示状態に変換するコンバーター。
	/// </summary>
	[System.Windows.Data.ValueConversion(typeof(object[]), typeof(Visibility))]
	class PageEditMenuButtonVisibilityValueConverter : MultiValueConverterBase
	{
		/// <summary>
        /// ページ編集メニューボタンの表示状態に変換します。
		/// </summary>
		/// <param name="values">変換される値</param>
		/// <param name="targetType">結果の型</param>
		/// <param name="parameter">変換パラメータ</param>
		/// <param name="culture">カルチャ情報</param>
		/// <returns>変換された値</returns>
		protected override object OnConvert(object[] values, Type targetType, object parameter, CultureInfo culture)
		{
			try
			{
				// The values are read by position: [0] enabled, [1] mouse-over, [2] selected.
				// Fewer than three values, or any value that does not unbox to bool, throws, and
				// the catch collapses the button.
				var isEnabled = (bool)values[0];
				var isMouseOver = (bool)values[1];
				var isSelected = (bool)values[2];
				return isEnabled && isMouseOver && !isSelected ? Visibility.Visible : Visibility.Collapsed;
			}
			catch (Exception)
			{
				return Visibility.Collapsed;
			}
		}
	}
}
