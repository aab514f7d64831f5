/*
 * Ties a check state to an enum value: the converter parameter names the option a control stands
 * for, and the bound value is compared with it.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace CapCap.Converters
{
    public class EnumToBooleanConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Null or non-enum values give UnsetValue, so the binding uses its fallback instead of
            // showing false.
            if (value == null || !value.GetType().IsEnum)
                return DependencyProperty.UnsetValue;

            return object.Equals(value, parameter);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only a checked control writes its parameter back; unchecking yields UnsetValue, so
            // the source keeps whatever the newly checked control set.
            if (value is bool boolValue && boolValue)
                return parameter;
            else
                return DependencyProperty.UnsetValue;
        }
    }
}
