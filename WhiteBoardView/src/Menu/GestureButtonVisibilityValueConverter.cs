/*
 * Decides a gesture button's visibility from two bound values, an enabled flag and the menu
 * position, checked against the converter parameter "left" or "right". The button is Visible only
 * when it is enabled and the menu sits on the side named by the parameter; every other case,
 * including a failed cast or missing value, yields Collapsed.
 */
using System;
using System.Globalization;
using System.Windows;
using WhiteBoard.Model.Settings;
using WpfApplicationFramework.View;

namespace WhiteBoard.View.Menu
{
	class GestureButtonVisibilityValueConverter : MultiValueConverterBase
	{
		protected override object OnConvert(object[] values, Type targetType, object parameter, CultureInfo culture)
		{
			try
			{
				var isEnable = (bool)values[0];
				var position = (DrawingMenuPosition)values[1];
				var paramName = (string)parameter;

				if (!isEnable)
				{
					return Visibility.Collapsed;
				}
				else if (position == DrawingMenuPosition.Left && paramName == "left" ||
						position == DrawingMenuPosition.Right && paramName == "right")
				{
					return Visibility.Visible;
				}
				else
				{
					return Visibility.Collapsed;
				}
			}
			catch (Exception)
			{
				return Visibility.Collapsed;
			}
		}
	}
}
