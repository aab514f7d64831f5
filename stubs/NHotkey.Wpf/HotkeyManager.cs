// Stands in for the NHotkey.Wpf package, which the registry here does not serve; it holds only
// what the program calls. Registers system-wide hotkeys with the Win32 RegisterHotKey on a hidden
// message window and calls their handlers on its WM_HOTKEY messages.
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;

namespace NHotkey.Wpf;

public class HotkeyManager
{
    private const int WM_HOTKEY = 0x0312;

    public static HotkeyManager Current => s_current ??= new HotkeyManager();
    private static HotkeyManager? s_current;

    public static event EventHandler<HotkeyAlreadyRegisteredEventArgs>? HotkeyAlreadyRegistered;

    /// <summary>
    /// True on a KeyBinding registers its gesture system-wide to execute its command; false removes it.
    /// </summary>
    public static readonly DependencyProperty RegisterGlobalHotkeyProperty = DependencyProperty.RegisterAttached(
        "RegisterGlobalHotkey", typeof(bool), typeof(HotkeyManager), new PropertyMetadata(false, OnRegisterGlobalHotkeyChanged));

    public static bool GetRegisterGlobalHotkey(DependencyObject d) => (bool)d.GetValue(RegisterGlobalHotkeyProperty);

    public static void SetRegisterGlobalHotkey(DependencyObject d, bool value) => d.SetValue(RegisterGlobalHotkeyProperty, value);

    private static readonly Dictionary<string, List<KeyBinding>> s_globalBindings = new();

    private readonly HwndSource _source;
    private readonly Dictionary<string, (int Id, EventHandler<HotkeyEventArgs> Handler)> _hotkeys = new();
    private int _lastId;

    private HotkeyManager()
    {
        // HWND_MESSAGE (-3) as parent makes a message-only window.
        _source = new HwndSource(new HwndSourceParameters("HotkeyManager") { WindowStyle = 0, ParentWindow = new IntPtr(-3) });
        _source.AddHook(WndProc);
    }

    public void AddOrReplace(string name, KeyGesture gesture, EventHandler<HotkeyEventArgs> handler)
    {
        _ = Remove(name);
        var id = ++_lastId;
        if (!RegisterHotKey(_source.Handle, id, (uint)gesture.Modifiers, (uint)KeyInterop.VirtualKeyFromKey(gesture.Key)))
        {
            var alreadyRegistered = HotkeyAlreadyRegistered;
            if (alreadyRegistered is null) { throw new HotkeyAlreadyRegisteredException(name); }
            alreadyRegistered(this, new HotkeyAlreadyRegisteredEventArgs(name));
            return;
        }
        _hotkeys[name] = (id, handler);
    }

    public bool Remove(string name)
    {
        if (!_hotkeys.Remove(name, out var hotkey)) { return false; }
        return UnregisterHotKey(_source.Handle, hotkey.Id);
    }

    private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
    {
        if (msg == WM_HOTKEY)
        {
            foreach (var (name, hotkey) in _hotkeys.ToList())
            {
                if (hotkey.Id == wParam.ToInt32())
                {
                    var args = new HotkeyEventArgs(name);
                    hotkey.Handler(this, args);
                    handled = args.Handled;
                }
            }
        }
        return IntPtr.Zero;
    }

    private static void OnRegisterGlobalHotkeyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is not KeyBinding binding || binding.Gesture is not KeyGesture gesture) { return; }

        // The gesture names the registration. Every binding of it answers: the first registers it,
        // and it is unregistered when the last one is removed.
        var name = new KeyGestureConverter().ConvertToString(gesture)!;
        if ((bool)e.NewValue)
        {
            if (!s_globalBindings.TryGetValue(name, out var bindings))
            {
                s_globalBindings[name] = bindings = new();
                Current.AddOrReplace(name, gesture, (s, args) =>
                {
                    foreach (var each in bindings.ToList())
                    {
                        if (each.Command?.CanExecute(each.CommandParameter) == true)
                        {
                            each.Command.Execute(each.CommandParameter);
                            args.Handled = true;
                        }
                    }
                });
            }
            bindings.Add(binding);
        }
        else if (s_globalBindings.TryGetValue(name, out var bindings) && bindings.Remove(binding) && bindings.Count == 0)
        {
            _ = s_globalBindings.Remove(name);
            _ = Current.Remove(name);
        }
    }

    [DllImport("user32.dll", SetLastError = true)]
    private static extern bool RegisterHotKey(IntPtr hWnd, int id, uint fsModifiers, uint vk);

    [DllImport("user32.dll", SetLastError = true)]
    private static extern bool UnregisterHotKey(IntPtr hWnd, int id);
}
