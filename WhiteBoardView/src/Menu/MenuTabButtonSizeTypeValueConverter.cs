/*
 * Maps the bound DrawingMenuType to a MenuButtonSizeType, using the same tiers as the menu icons:
 * Simple to ExtraLarge, SimpleS to Large, and Detail, Legacy and any other value to Medium.
 */
namespace WhiteBoard.View.Menu
{
	using System;
	using System.Globalization;
	using System.Windows.Data;
	using WhiteBoard.Model.Settings;
	using WpfApplicationFramework.View;

	[ValueConversion(typeof(MenuButtonSizeType), typeof(DrawingMenuType))]
	class MenuTabButtonSizeTypeValueConverter : ValueConverterBase
	{
		protected override object OnConvert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			try
			{
				switch ((DrawingMenuType)value)
				{
					case DrawingMenuType.Simple:
						return MenuButtonSizeType.ExtraLarge;
					case DrawingMenuType.SimpleS:
						return MenuButtonSizeType.Large;
					case DrawingMenuType.Detail:
						return MenuButtonSizeType.Medium;
					case DrawingMenuType.Legacy:
						return MenuButtonSizeType.Medium;
					default:
						return MenuButtonSizeType.Medium;
				}
			}
			catch (Exception)
			{
				// A null or non-DrawingMenuType value also yields Medium rather than null, so a
				// size is always produced.
				return MenuButtonSizeType.Medium;
			}
		}
	}
}
