/*
 * Base of the value converters: Convert and ConvertBack hand on to OnConvert and OnConvertBack.
 * A converter without OnConvertBack converts one way only.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace WpfApplicationFramework.View
{
	public abstract class ValueConverterBase : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return OnConvert(value, targetType, parameter, culture);
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return OnConvertBack(value, targetType, parameter, culture);
		}

		protected abstract object OnConvert(object value, Type targetType, object parameter, CultureInfo culture);

		protected virtual object OnConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException(GetType().Name + " converts one way only.");
		}
	}
}
