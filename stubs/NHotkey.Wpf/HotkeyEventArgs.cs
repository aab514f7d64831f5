// Stands in for the NHotkey.Wpf package, which the registry here does not serve; it holds only
// what the program calls.
namespace NHotkey;

public class HotkeyEventArgs : EventArgs
{
    public string Name { get; }

    public bool Handled { get; set; }

    public HotkeyEventArgs(string name) { Name = name; }
}

public class HotkeyAlreadyRegisteredEventArgs : EventArgs
{
    public string Name { get; }

    public HotkeyAlreadyRegisteredEventArgs(string name) { Name = name; }
}

public class HotkeyAlreadyRegisteredException : Exception
{
    public string Name { get; }

    public HotkeyAlreadyRegisteredException(string name)
        : base($"Hotkey already registered: {name}") { Name = name; }
}
