/*
 * Two WPF value converters that turn a menu setting into a double used for layout. The first maps
 * a thickness level of 1, 2 or 3 to 20, 10 or 5. The second maps a menu button size and a
 * coordinate key string to an offset. Neither one throws: a bad cast, an unknown level, key or
 * size all land in a catch and give 0.
 */
using System;
using System.Windows;
using System.Windows.Data;
using WhiteBoard.Model.DrawingObject;
using WhiteBoard.Model.Service.Input;
using WhiteBoard.Model.Settings;
using WpfApplicationFramework.View;


namespace WhiteBoard.View.Menu
{
	/// <summary>
	/// 表示線の太さを調整するための変換クラスです。
	/// </summary>
	[ValueConversionAttribute(typeof(Int32), typeof(double))]
	class DisplayLineThicknessValueConverter : ValueConverterBase
	{
		#region Protectedメソッド

		/// <summary>
		/// @inheritdoc
		/// </summary>
		protected override object OnConvert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			// 描画線の太さを取得
			try
			{
				// The unboxing cast throws for null or any value that is not a boxed int, and the
				// catch turns that into 0.
				switch ((int)value)
				{
					case 1:
						return 20 * 1.0;
						
					case 2:
						// Example: level 2 gives 20 * 0.5 = 10.0.
						return 20 * 0.5;

					case 3:
						return 20 * 0.25;

					default:
						// Any level outside 1 to 3, including ThicknessNumber's default of 0, goes
						// to the catch.
						throw new ArgumentException();
				}
			}
			catch (Exception)
			{
				// A boxed double is returned, not a boxed int, so the result matches the declared
				// target type.
				return (double)0;
			}
		}

		#endregion
	}


	/// <summary>
	/// メニュー位置の調整値を取得します。
	/// </summary>
	[ValueConversionAttribute(typeof(MenuButtonSizeType), typeof(double))]
	class DisplayLinePositionValueConverter : ValueConverterBase
	{
		#region Protectedメソッド

		/// <summary>
		/// @inheritdoc
		/// </summary>
		protected override object OnConvert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			double coordinate;
			MenuButtonSizeType buttonSize;

			try
			{
				buttonSize = (MenuButtonSizeType)value;
				// A parameter that is not a string becomes null, which matches no case and falls
				// to the default branch.
				string xyParam = parameter as string;

				// サイズごとのメニューボタンの調整値テーブル
				if (buttonSize == MenuButtonSizeType.ExtraLarge)
				{
					// In each size table X1 and Y2 take the larger value and X2 and Y1 the smaller
					// one, for example ExtraLarge 65/15 and Medium 30/10.
					switch (xyParam)
					{
						case "X1":
							coordinate = 65;
							break;

						case "X2":
							coordinate = 15;
							break;

						case "Y1":
							coordinate = 15;
							break;

						case "Y2":
							coordinate = 65;
							break;

						default:
							throw new ArgumentException();
					}
				}
				else if (buttonSize == MenuButtonSizeType.Large)
				{
					switch (xyParam)
					{
						case "X1":
							coordinate = 45;
							break;

						case "X2":
							coordinate = 15;
							break;

						case "Y1":
							coordinate = 15;
							break;

						case "Y2":
							coordinate = 45;
							break;

						default:
							throw new ArgumentException();
					}
				}
				else if (buttonSize == MenuButtonSizeType.Medium)
				{
					switch (xyParam)
					{
						case "X1":
							coordinate = 30;
							break;

						case "X2":
							coordinate = 10;
							break;

						case "Y1":
							coordinate = 10;
							break;

						case "Y2":
							coordinate = 30;
							break;

						default:
							throw new ArgumentException();
					}
				}
				else
				{
					// Any size value other than the three handled here gives 0 through the catch.
					throw new ArgumentException();
				}
			}
			catch (Exception)
			{
				// The assignment in the catch means coordinate is set on every path before the
				// return.
				coordinate = 0;
			}

			return coordinate;
		}
	
		#endregion	
	}
}
