// Stands in for the MahApps.Metro package, which the registry here does not serve; it holds only
// what the program calls. A read-only text box that takes the key and modifiers pressed while it
// has focus as its HotKey and shows them as text such as "Ctrl+Alt+N".
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace MahApps.Metro.Controls;

public class HotKeyBox : TextBox
{
    public static readonly DependencyProperty HotKeyProperty = DependencyProperty.Register(
        nameof(HotKey), typeof(HotKey), typeof(HotKeyBox),
        new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
            (d, e) => ((HotKeyBox)d).Text = e.NewValue?.ToString() ?? string.Empty));

    public HotKey? HotKey
    {
        get => (HotKey?)GetValue(HotKeyProperty);
        set => SetValue(HotKeyProperty, value);
    }

    public HotKeyBox()
    {
        IsReadOnly = true;
    }

    protected override void OnPreviewKeyDown(KeyEventArgs e)
    {
        e.Handled = true;
        var key = e.Key == Key.System ? e.SystemKey : e.Key;
        if (key is Key.LeftCtrl or Key.RightCtrl or Key.LeftAlt or Key.RightAlt
            or Key.LeftShift or Key.RightShift or Key.LWin or Key.RWin)
        {
            return;
        }
        HotKey = new HotKey(key, Keyboard.Modifiers);
    }
}
