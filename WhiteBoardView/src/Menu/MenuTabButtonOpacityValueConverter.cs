/*
 * Gives menu tab buttons full opacity (1.0) for the Legacy menu type and half opacity (0.5) for
 * any other type; a value that fails to unbox falls back to 1.0.
 */
namespace WhiteBoard.View.Menu
{
	using System;
	using System.Globalization;
	using System.Windows.Data;
	using WhiteBoard.Model.Settings;
	using WpfApplicationFramework.View;

	[ValueConversion(typeof(DrawingMenuType), typeof(double))]
	class MenuTabButtonOpacityValueConverter : ValueConverterBase
	{
		protected override object OnConvert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			try
			{
				DrawingMenuType d = (DrawingMenuType)value;
				return d == DrawingMenuType.Legacy ? 1.0 : 0.5;
			}
			catch (Exception)
			{
				return 1.0;
			}
		}
	}
}
