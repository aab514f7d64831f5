/*
 * Helpers that test whether an object holds a built-in numeric type and convert loosely typed
 * values to double, bool or int, parsing strings and using IConvertible for everything else.
 */
using System;

namespace CapCap.Helpers;

internal static class MyUtility
{
    public static bool IsNumericObject(object obj)
    {
        // Null gives TypeCode.Empty, which lies outside the range, so null counts as non-numeric.
        TypeCode typeCode = Type.GetTypeCode(obj?.GetType());
        // SByte through Decimal covers every built-in integer and floating type; Boolean, Char and
        // String fall outside, while enums report their underlying integer code and count as
        // numeric.
        return typeCode >= TypeCode.SByte && typeCode <= TypeCode.Decimal;
    }

    public static double ConvertObjToDouble(object obj, double defaultValue = 0.0)
    {
        return obj switch
        {
            string str => double.TryParse(str, out double result) ? result : defaultValue,
            IConvertible convertible => convertible.ToDouble(null),
            _ => defaultValue,
        };
    }

    public static bool ConvertObjToBoolean(object obj, bool defaultValue = false)
    {
        return obj switch
        {
            string str => bool.TryParse(str, out bool result) ? result : defaultValue,
            IConvertible convertible => convertible.ToBoolean(null),
            _ => defaultValue,
        };
    }

    public static int? ConvertObjToInt(object obj)
    {
        if (obj is string)
        {
            // A string that fails to parse gives null rather than a default; other convertibles go
            // through ToInt32, so 3.7 becomes 4.
            if (!int.TryParse(obj.ToString(), out var result))
                return null;

            return result;
        }
        if (obj is IConvertible convertible)
            return convertible.ToInt32(null);
        else
            return null;
    }
}
