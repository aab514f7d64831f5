/*
 * Shows a query value kind as its short type name in bindings and maps the name back by scanning
 * every enum value for an equal name.
 */
using CapCap.Enums;
using System;
using System.Windows.Data;

namespace CapCap.Converters;

[ValueConversion(typeof(HttpQueryValueKind), typeof(string))]
internal class HttpQueryValueKindToString : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        if (value is HttpQueryValueKind val)
            return val.GetTypeName();

        // Unlike the content-type converter, input of any other type throws here instead of
        // showing empty text.
        throw new ArgumentException("value is not HttpQueryValueKind");
    }

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        // For example "source" maps back to SourceLanguage; GetTypeName throws for an enum value
        // it does not name, which would end the scan.
        if (value is string strval)
            foreach (HttpQueryValueKind type in Enum.GetValues(typeof(HttpQueryValueKind)))
                if (type.GetTypeName() == strval)
                    return type;

        throw new ArgumentException("value is not string");
    }
}
