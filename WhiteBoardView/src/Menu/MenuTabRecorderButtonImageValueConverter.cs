/*
 * Picks the recorder button icon from a multi-binding: the DrawingMenuType in the first slot sets
 * the size (XL, L, or M for Detail and Legacy), and the bool in the second slot selects the
 * Recorder2 images when true and the Recorder images when false.
 */
namespace WhiteBoard.View.Menu
{
	using System;
	using System.Globalization;
	using System.Windows.Data;
	using System.Windows.Media.Imaging;
	using WhiteBoard.Model.Settings;
	using WpfApplicationFramework.View;

	[ValueConversion(typeof(object[]), typeof(BitmapImage))]
	class MenuTabRecorderButtonImageValueConverter : MultiValueConverterBase
	{
		protected override object OnConvert(object[] values, Type targetType, object parameter, CultureInfo culture)
		{
			DrawingMenuType t;
			bool isRecording;
			try
			{
				// Values are read by position, so the binding order must be the menu type and then
				// the flag; a short array, a null or a wrong type throws, and the catch returns
				// null.
				t = (DrawingMenuType)values[0];
				isRecording = (bool)values[1];

				switch (t)
				{
					case DrawingMenuType.Simple:
						return isRecording ? WhiteBoard.View.Resource.Image.Menu.Recorder2_XL : WhiteBoard.View.Resource.Image.Menu.Recorder_XL;
					case DrawingMenuType.SimpleS:
						return isRecording ? WhiteBoard.View.Resource.Image.Menu.Recorder2_L : WhiteBoard.View.Resource.Image.Menu.Recorder_L;
					case DrawingMenuType.Detail:
						return isRecording ? WhiteBoard.View.Resource.Image.Menu.Recorder2_M : WhiteBoard.View.Resource.Image.Menu.Recorder_M;
					case DrawingMenuType.Legacy:
						return isRecording ? WhiteBoard.View.Resource.Image.Menu.Recorder2_M : WhiteBoard.View.Resource.Image.Menu.Recorder_M;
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
