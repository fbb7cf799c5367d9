/*
 * Converts a Boolean to Visibility, with an optional "reverse" parameter that swaps which value is
 * shown, and converts Visibility back to Boolean.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Controls;

namespace WhiteBoard.View.Dialog
{
    [ValueConversion(typeof(Boolean), typeof(Visibility))]
	internal class BooleanVisibilityValueConverter : WpfApplicationFramework.View.ValueConverterBase 
	{
		protected override Object OnConvert(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
		{
			// Holds the result for false or failed input: Collapsed normally, Visible when
			// reversed; a non-Boolean value lands in the catch and returns it.
			Visibility reverse = Visibility.Collapsed;
			try
			{
				Boolean reverseFlag = false;
				if ((parameter != null) && (parameter is String) && String.Compare((String)parameter, "reverse", true) == 0)
				{
					reverse = Visibility.Visible;
					reverseFlag = true;
				}
				if ((Boolean)value)
				{
					if (!reverseFlag) return Visibility.Visible;
					else return Visibility.Collapsed;
				}
				return reverse;
			}
			catch (Exception) { return reverse; }
		}

		protected override object OnConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			try
			{
				// Only Visible maps to true; Hidden and Collapsed both give false.
				return (Visibility)value == Visibility.Visible;
			}
			catch (Exception)
			{
				return false;
			}
		}
	}
}
