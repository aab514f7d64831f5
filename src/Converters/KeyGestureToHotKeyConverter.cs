/*
 * Bridges a KeyGesture setting and the MahApps hot-key box: gestures become HotKey values
 * directly, while the reverse keeps only combinations a KeyGesture accepts and returns null for
 * the rest.
 */
using MahApps.Metro.Controls;
using System;
using System.Windows.Data;
using System.Windows.Input;

namespace CapCap.Converters;

[ValueConversion(typeof(KeyGesture), typeof(HotKey))]
public class KeyGestureToHotKeyConverter : IValueConverter
{
    private static bool IsModifierKey(Key key)
        => (key == Key.LWin || key == Key.RWin || key == Key.LeftShift
        || key == Key.RightShift || key == Key.LeftCtrl || key == Key.RightCtrl
        || key == Key.LeftAlt || key == Key.RightAlt);
    /// <summary>
    /// These ranges rely on the ordering of the WPF Key enum: NumPad0 through Divide covers the
    /// keypad, F1 through F24 the function keys, and D0 through Z digits and letters.
    /// </summary>
    private static bool IsNumpadKey(Key key)
        => (key >= Key.NumPad0 && key <= Key.Divide);
    private static bool IsFunctionKey(Key key)
        => (key >= Key.F1 && key <= Key.F24);
    private static bool IsAlphaNumKey(Key key)
        => (key >= Key.D0 && key <= Key.Z);

    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        if (value is KeyGesture keyGesture)
            return new HotKey(keyGesture.Key, keyGesture.Modifiers);

        // With no gesture the box gets an empty hot key, Key.None with no modifiers.
        return new HotKey(default, default);
    }

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
#pragma warning disable CA1416 // 플랫폼 호환성 유효성 검사
        // A combination is kept when it has both a key and a modifier, or is a numpad or function
        // key alone, but Shift with a letter or digit is dropped. So Ctrl+S and bare F5 pass,
        // while Shift+A and a bare A return null.
        if (value is HotKey hotKey)
            if ((hotKey.Key != Key.None && hotKey.ModifierKeys != ModifierKeys.None)
                || IsNumpadKey(hotKey.Key) || IsFunctionKey(hotKey.Key))
                if (!(hotKey.ModifierKeys == ModifierKeys.Shift && IsAlphaNumKey(hotKey.Key)))
                    return new KeyGesture(hotKey.Key, hotKey.ModifierKeys);

        return null;
#pragma warning restore CA1416 // 플랫폼 호환성 유효성 검사
    }
}
