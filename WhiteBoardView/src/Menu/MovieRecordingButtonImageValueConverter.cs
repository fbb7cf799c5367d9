/*
 * Chooses the record button icon from a bound flag: true gives the Recorder2_L image, false gives
 * Recorder_L, and any value that is not a bool gives no image.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using WhiteBoard.Model.Settings;
using WhiteBoard.Model.Service;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Image = WhiteBoard.View.Resource.Image;
using WpfApplicationFramework.View;

namespace WhiteBoard.View.Menu
{
	[ValueConversion(typeof(Visibility), typeof(ImageSource))] 
	class MovieRecordingButtonImageValueConverter : ValueConverterBase
	{
		protected override object OnConvert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			try
			{
				// Unboxing fails for null or for non-bool values, which the catch turns into null.
				bool b = (bool)value;
				if (b)
				{
					return Image.Menu.Recorder2_L;
				}
				else
				{
					return Image.Menu.Recorder_L;
				}
			}
			catch (Exception)
			{
				return null;
			}
		}
	}
}
