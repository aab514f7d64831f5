// Stands in for the MahApps.Metro package, which the registry here does not serve; it holds only
// what the program calls. A key with its modifiers, as the HotKeyBox edits it.
using System.Windows.Input;

namespace MahApps.Metro.Controls;

public class HotKey
{
    public Key Key { get; }

    public ModifierKeys ModifierKeys { get; }

    public HotKey(Key key, ModifierKeys modifierKeys = ModifierKeys.None)
    {
        Key = key;
        ModifierKeys = modifierKeys;
    }

    public override string ToString()
    {
        var parts = new List<string>();
        if (ModifierKeys.HasFlag(ModifierKeys.Control)) { parts.Add("Ctrl"); }
        if (ModifierKeys.HasFlag(ModifierKeys.Alt)) { parts.Add("Alt"); }
        if (ModifierKeys.HasFlag(ModifierKeys.Shift)) { parts.Add("Shift"); }
        if (ModifierKeys.HasFlag(ModifierKeys.Windows)) { parts.Add("Win"); }
        if (Key != Key.None) { parts.Add(Key.ToString()); }
        return string.Join("+", parts);
    }
}
