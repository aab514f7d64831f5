/*
 * Feeds any bound value, numeric strings included, to a double-typed target through the shared
 * conversion helper.
 */
using CapCap.Helpers;
using System;
using System.Windows.Data;

namespace CapCap.Converters;

[ValueConversion(typeof(object), typeof(double))]
internal class ObjectToDoubleConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        // Unparseable strings and non-convertible objects become 0.0 instead of failing;
        // ConvertBack passes values through unchanged.
        return MyUtility.ConvertObjToDouble(value);
    }

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        return value;
    }
}
