/*
 * Subtracts each later multi-binding value from the first one, yielding NaN when the array is null
 * or its first value is not numeric.
 */
using CapCap.Helpers;
using System;
using System.Windows.Data;

namespace CapCap.Converters
{
    internal class SubtractionMultiConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The array must hold at least one element, since values[0] is read directly.
            if (values == null || !MyUtility.IsNumericObject(values[0]))
                return double.NaN;

            double result = MyUtility.ConvertObjToDouble(values[0]);

            for (int i = 1; i < values.Length; i++)
            {
                // Subtraction stops at the first non-numeric value and keeps the running result:
                // 200, 50, UnsetValue, 20 gives 150, with the trailing 20 ignored.
                if (!MyUtility.IsNumericObject(values[i]))
                    break;
                result -= MyUtility.ConvertObjToDouble(values[i]);
            }
            return result;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
