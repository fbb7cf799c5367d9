/*
 * Sets the height of a sub menu header from the drawing menu type: 40 pixels for the Simple and
 * SimpleS layouts, and 30 for Legacy, other types, or a value that cannot be read as a
 * DrawingMenuType.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using WhiteBoard.Model.Settings;
using WhiteBoard.Model.Service;
using System.Windows.Data;
using System.Windows.Media.Animation;
using WhiteBoard.View.Resource;
using WpfApplicationFramework.View;

namespace WhiteBoard.View.Menu
{
	[ValueConversion(typeof(GridLength), typeof(DrawingMenuType))]
	class SubMenuHeaderSizeValueConverter : ValueConverterBase
	{
		protected override object OnConvert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			try
			{
				DrawingMenuType type = (DrawingMenuType)value;
				if (type == DrawingMenuType.Simple || type == DrawingMenuType.SimpleS)
				{
					// Same layout test as ColorMenuButtonVisibilityValueConverter, so headers grow
					// in the layouts where the color menu button is shown.
					return new GridLength(40);
				}
				else
				{
					return new GridLength(30);
				}
			}
			catch (Exception)
			{
				// A failed cast gets the same 30 pixel height as the non-Simple layouts.
				return new GridLength(30);
			}
		}
	}
}
