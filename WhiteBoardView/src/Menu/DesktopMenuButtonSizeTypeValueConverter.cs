/*
 * Turns the bound drawing menu type into a button size for the desktop menu: Large for the Legacy
 * layout, ExtraLarge for every other layout, and Medium when the bound value cannot be read as a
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
	[ValueConversion(typeof(MenuButtonSizeType), typeof(DrawingMenuType))]
	class DesktopMenuButtonSizeTypeValueConverter : ValueConverterBase
	{
		protected override object OnConvert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			try
			{
				// Throws for null or for a value of another type, which leads to the Medium
				// fallback.
				DrawingMenuType type = (DrawingMenuType)value;
				var b = (type == DrawingMenuType.Legacy);
				return b ? MenuButtonSizeType.Large : MenuButtonSizeType.ExtraLarge;
			}
			catch (Exception)
			{
				// Medium is used only on failure, so it differs from both sizes a valid menu type
				// can produce.
				return MenuButtonSizeType.Medium;
			}
		}
	}
}
