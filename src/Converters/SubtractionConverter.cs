/*
 * Offsets a bound number by the converter parameter: Convert subtracts it and ConvertBack adds it
 * again, so an edited value round-trips.
 */
using CapCap.Helpers;
using System;
using System.Windows.Data;

namespace CapCap.Converters;

internal class SubtractionConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        // Both operands need numeric runtime types; a string parameter such as "10" fails this
        // test and yields NaN. Example: value 100 with parameter 10.0 gives 90, which converts
        // back to 100.
        if (MyUtility.IsNumericObject(value) && MyUtility.IsNumericObject(parameter))
            return MyUtility.ConvertObjToDouble(value) - MyUtility.ConvertObjToDouble(parameter);
        else
            return double.NaN;
    }

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        if (MyUtility.IsNumericObject(value) && MyUtility.IsNumericObject(parameter))
            return MyUtility.ConvertObjToDouble(value) + MyUtility.ConvertObjToDouble(parameter);
        else
            return double.NaN;
    }
}
