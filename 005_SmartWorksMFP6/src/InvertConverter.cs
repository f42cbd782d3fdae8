using System;
using System.Windows.Data;
using System.Globalization;

namespace SmartWorks_MFP6
{
    /// <summary>
    /// Negates a double in bindings, turning ActualWidth into a leftward offset.
    /// </summary>
    internal class InvertConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // take the double value, and convert it to its negative value
            return -(double)value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // One-way only; binding back to the source is refused.
            throw new NotSupportedException();
        }
    }
}
