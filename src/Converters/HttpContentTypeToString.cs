/*
 * Shows an HTTP content-type enum value as its MIME text in bindings and maps text back by
 * searching all enum values for a matching MIME string.
 */
using CapCap.Enums;
using System;
using System.Windows.Data;

namespace CapCap.Converters;

[ValueConversion(typeof(HttpContentType), typeof(string))]
internal class HttpContentTypeToString : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        if (value is HttpContentType contentType)
            return contentType.GetMIME();

        // Input that is not a content type shows as empty text rather than failing.
        return string.Empty;
    }

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        // Linear scan over every enum value; for example "application/json" returns
        // APPLICATION_JSON, and a string matching none falls through to the exception.
        if (value is string strValue)
            foreach (HttpContentType type in Enum.GetValues(typeof(HttpContentType)))
                if (type.GetMIME() == strValue)
                    return type;

        throw new ArgumentException("value is not string");
    }
}
