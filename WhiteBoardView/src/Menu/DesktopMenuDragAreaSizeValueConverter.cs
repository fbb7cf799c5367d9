/*
 * Sizes the drag area of the desktop menu from the drawing menu type: a 30 pixel GridLength for
 * the Legacy layout and 50 for the others, matching the larger buttons those layouts get.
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
	class DesktopMenuDragAreaSizeValueConverter : ValueConverterBase
	{
		protected override object OnConvert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			try
			{
				DrawingMenuType type = (DrawingMenuType)value;
				var b = (type == DrawingMenuType.Legacy);
				// GridLength built from a number is in pixels; for example, Legacy yields 30 and
				// Simple yields 50.
				return new GridLength(b ? 30 : 50);
			}
			catch (Exception)
			{
				// An unreadable value gets the Legacy height of 30.
				return new GridLength(30);
			}
		}
	}
}
