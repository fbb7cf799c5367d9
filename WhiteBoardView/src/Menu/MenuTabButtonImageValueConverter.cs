/*
 * Chooses a menu button icon from two inputs: the converter parameter names the button (page next,
 * page back, menu tab, thumbnail view, PowerPoint exit or recorder), and the bound DrawingMenuType
 * picks the icon size. Simple maps to the XL image and SimpleS to L, while Detail and Legacy share
 * the M image, so the four menu types yield three sizes. An unrecognised parameter or menu type,
 * or a value that cannot be unboxed, gives null.
 */
namespace WhiteBoard.View.Menu
{
	using System;
	using System.Globalization;
	using System.Windows.Data;
	using System.Windows.Media.Imaging;
	using WhiteBoard.Model.Settings;
	using WpfApplicationFramework.View;

	[ValueConversion(typeof(DrawingMenuType), typeof(BitmapImage))]
	class MenuTabButtonImageValueConverter : ValueConverterBase
	{
		protected override object OnConvert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			DrawingMenuType d;
			string type;
			try
			{	
				// Unboxing throws when the value is null or not a DrawingMenuType, and the catch
				// below turns that into null.
				d = (DrawingMenuType)value;
				type = parameter as string;

				// The parameter must match exactly, including case, unlike the tooltip converter;
				// "pagenext" would not match, and a null parameter lands in the default case.
				switch (type)
				{
					case "PageNext":
						switch (d)
						{
							case DrawingMenuType.Simple:
								return WhiteBoard.View.Resource.Image.Menu.PageNext_XL;
							case DrawingMenuType.SimpleS:
								return WhiteBoard.View.Resource.Image.Menu.PageNext_L;
							case DrawingMenuType.Detail:
								return WhiteBoard.View.Resource.Image.Menu.PageNext_M;
							// Legacy reuses Detail's M image here;
							// MenuTabButtonOpacityValueConverter is where Legacy is treated
							// differently.
							case DrawingMenuType.Legacy:
								return WhiteBoard.View.Resource.Image.Menu.PageNext_M;
							default:
								return null;
						}
					case "PageBack":
						switch (d)
						{
							case DrawingMenuType.Simple:
								return WhiteBoard.View.Resource.Image.Menu.PageBack_XL;
							case DrawingMenuType.SimpleS:
								return WhiteBoard.View.Resource.Image.Menu.PageBack_L;
							case DrawingMenuType.Detail:
								return WhiteBoard.View.Resource.Image.Menu.PageBack_M;
							case DrawingMenuType.Legacy:
								return WhiteBoard.View.Resource.Image.Menu.PageBack_M;
							default:
								return null;
						}
					case "MenuTab":
						switch (d)
						{
							case DrawingMenuType.Simple:
								return WhiteBoard.View.Resource.Image.Menu.MenuTab_XL;
							case DrawingMenuType.SimpleS:
								return WhiteBoard.View.Resource.Image.Menu.MenuTab_L;
							case DrawingMenuType.Detail:
								return WhiteBoard.View.Resource.Image.Menu.MenuTab_M;
							case DrawingMenuType.Legacy:
								return WhiteBoard.View.Resource.Image.Menu.MenuTab_M;
							default:
								return null;
						}
					case "PageThumbnailView":
						switch (d)
						{
							case DrawingMenuType.Simple:
								return WhiteBoard.View.Resource.Image.Menu.PageThumbnailView_XL;
							case DrawingMenuType.SimpleS:
								return WhiteBoard.View.Resource.Image.Menu.PageThumbnailView_L;
							case DrawingMenuType.Detail:
								return WhiteBoard.View.Resource.Image.Menu.PageThumbnailView_M;
							case DrawingMenuType.Legacy:
								return WhiteBoard.View.Resource.Image.Menu.PageThumbnailView_M;
							default:
								return null;
						}
					case "PowerPointExit":
						switch (d)
						{
							case DrawingMenuType.Simple:
								return WhiteBoard.View.Resource.Image.Menu.PowerPointExit_XL;
							case DrawingMenuType.SimpleS:
								return WhiteBoard.View.Resource.Image.Menu.PowerPointExit_L;
							case DrawingMenuType.Detail:
								return WhiteBoard.View.Resource.Image.Menu.PowerPointExit_M;
							case DrawingMenuType.Legacy:
								return WhiteBoard.View.Resource.Image.Menu.PowerPointExit_M;
							default:
								return null;
						}
					// This entry always returns the Recorder2 image set. Switching between
					// Recorder and Recorder2 by recording state is done by
					// MenuTabRecorderButtonImageValueConverter, which takes a second bound value.
					case "Recorder":
						switch (d)
						{
							case DrawingMenuType.Simple:
								return WhiteBoard.View.Resource.Image.Menu.Recorder2_XL;
							case DrawingMenuType.SimpleS:
								return WhiteBoard.View.Resource.Image.Menu.Recorder2_L;
							case DrawingMenuType.Detail:
								return WhiteBoard.View.Resource.Image.Menu.Recorder2_M;
							case DrawingMenuType.Legacy:
								return WhiteBoard.View.Resource.Image.Menu.Recorder2_M;
							default:
								return null;
						}
					default:
						return null;
				}
			}
			catch (Exception)
			{
				return null;
			}
		}
	}
}
