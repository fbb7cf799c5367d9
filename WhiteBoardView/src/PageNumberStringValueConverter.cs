using System;
using System.Globalization;
using System.Windows.Data;
using WpfApplicationFramework.View;

namespace WhiteBoard.View
{
	/// <summary>
	/// ページ番号を文字列に変換するコンバーター。
	/// </summary>
	[System.Windows.Data.ValueConversion(typeof(int), typeof(string))]
	class PageNumberStringValueConverter : ValueConverterBase
	{
		/// <summary>
        /// ページ番号を文字列に変換します。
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
				return string.Format("{0}", (int)value + 1);
			}
			catch (Exception)
			{
				return null;
			}
		}
	}
}
