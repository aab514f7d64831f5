/*
 * A WPF binding converter that turns any value into a boolean through
 * MyUtility.ConvertObjToBoolean; converting back returns the value unchanged.
 */
using CapCap.Helpers;
using System;
using System.Windows.Data;

namespace CapCap.Converters;

[ValueConversion(typeof(object), typeof(bool))]
internal class ObjectToBooleanConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        return MyUtility.ConvertObjToBoolean(value);
    }

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        return value;
    }
}
