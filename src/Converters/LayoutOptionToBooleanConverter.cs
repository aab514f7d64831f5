/*
 * Reports whether a flags-style layout option value contains the option given as the converter
 * parameter; the reverse direction is not supported, so bindings must be one-way.
 */
using CapCap.Enums;
using System;
using System.Windows.Data;

namespace CapCap.Converters
{
    [ValueConversion(typeof(LayoutOption), typeof(bool))]
    public class LayoutOptionToBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            LayoutOption option = value is LayoutOption ? (LayoutOption)value : throw new ArgumentException(null, "value");
            // The parameter must be a typed LayoutOption; a plain string parameter from XAML
            // throws here.
            LayoutOption parameterValue = parameter is LayoutOption ? (LayoutOption)parameter : throw new ArgumentException(null, "parameter");
            // HasFlag is true only when every bit of the parameter is set in the value, so a zero
            // parameter always yields true.
            return option.HasFlag(parameterValue);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
