/*
 * A WPF multi-value converter that multiplies every bound value that is a boxed double and ignores
 * the rest; converting back always throws.
 */
using System;
using System.Windows.Data;

namespace SmartWorks_MFP6
{
	public class MultiplyConverter:IMultiValueConverter
	{
		public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			double num = 1.0;
			for (int i = 0; i < values.Length; i++)
			{
				// Non-double inputs, boxed ints included, are skipped, so with no double among the
				// values the result is 1.0.
				if (values[i] is double)
				{
					num *= (double)values[i];
				}
			}
			return num;
		}

		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
		{
			throw new Exception("Not implemented");
		}
	}
}
