/*
 * Base of the multi-value converters: Convert hands on to OnConvert. A converter without
 * OnConvertBack converts one way only.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace WpfApplicationFramework.View
{
	public abstract class MultiValueConverterBase : IMultiValueConverter
	{
		public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
		{
			return OnConvert(values, targetType, parameter, culture);
		}

		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
		{
			return OnConvertBack(value, targetTypes, parameter, culture);
		}

		protected abstract object OnConvert(object[] values, Type targetType, object parameter, CultureInfo culture);

		protected virtual object[] OnConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException(GetType().Name + " converts one way only.");
		}
	}
}
