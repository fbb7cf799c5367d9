/*
 * Picks the icon for one of the three mode buttons on the desktop menu: the converter parameter
 * names the button, and the bound DrawingMenuType chooses between the medium icon for the Legacy
 * layout and the extra large icon for every other layout.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using WhiteBoard.Model.Settings;
using WhiteBoard.Model.Service;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using System.Windows.Media.Animation;
using Image = WhiteBoard.View.Resource.Image;
using WpfApplicationFramework.View;

namespace WhiteBoard.View.Menu
{
	[ValueConversion(typeof(DrawingMenuType), typeof(BitmapImage))]
	class DesktopMenuButtonImageValueConverter : ValueConverterBase
	{
		protected override object OnConvert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			try
			{
				// A null or non-enum value throws here and is caught below, giving the button no
				// image.
				DrawingMenuType type = (DrawingMenuType)value;
				// The parameter comes from the XAML binding; a missing or non-string parameter
				// becomes null, matches no case and yields null.
				var buttonName = parameter as string;
				switch (buttonName)
				{
					case "Desktop":
						// For example, with parameter "Desktop" and type Legacy the result is
						// Desktop_M, while Simple gives Desktop_XL.
						return (type == DrawingMenuType.Legacy) ? Image.Menu.Desktop_M : Image.Menu.Desktop_XL;
					case "WhiteBoard":
						return (type == DrawingMenuType.Legacy) ? Image.Menu.WhiteBoard_M : Image.Menu.WhiteBoard_XL;
					case "PowerPointStart":
						return (type == DrawingMenuType.Legacy) ? Image.Menu.PowerPointStart_M : Image.Menu.PowerPointStart_XL;
				}
				// Reached for any parameter other than the three button names.
				return null;
			}
			catch (Exception)
			{
				return null;
			}
		}
	}
}
