/*
 * Maps the drawing menu type bound to a color menu button onto its visibility, so the button shows
 * only for the Simple and SimpleS menu layouts; a bound value that is not a DrawingMenuType falls
 * through to a collapsed button.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using WhiteBoard.Model.Settings;
using WhiteBoard.Model.Service;
using System.Windows.Data;
using WhiteBoard.View.Resource;
using WpfApplicationFramework.View;

namespace WhiteBoard.View.Menu
{
	[ValueConversion(typeof(DrawingMenuType), typeof(Visibility))]
	class ColorMenuButtonVisibilityValueConverter : ValueConverterBase
	{
		protected override object OnConvert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			try
			{
				// Unboxing throws on null or on any value of another type, so a binding that has
				// not resolved yet lands in the catch below instead of failing the layout.
				DrawingMenuType type = (DrawingMenuType)value;
				if (type == DrawingMenuType.Simple || type == DrawingMenuType.SimpleS)
				{
					return Visibility.Visible;
				}
				else
				{
					// Every other menu type, including Legacy, hides the button.
					return Visibility.Collapsed;
				}
			}
			catch (Exception)
			{
				// Falls back to Collapsed, so the button stays hidden until a usable menu type
				// arrives.
				return Visibility.Collapsed;
			}
		}
	}
}
