/*
 * Holds one hotkey binding as an observable model: the command it triggers, its key gesture and
 * two on/off flags. The gesture goes through a custom JSON converter, and the constructors parse a
 * gesture string, take a gesture object or copy another config.
 */
using CapCap.Enums;
using CommunityToolkit.Mvvm.ComponentModel;
using System.Text.Json.Serialization;
using System.Windows.Input;
using CapCap.Converters;
using System.Text.Json;

namespace CapCap.Models;

public partial class HotkeyConfig : ObservableObject {

    [ObservableProperty]
    private HotkeyCommand command;

    private KeyGesture _keyGesture;
    [JsonConverter(typeof(KeyGestureJsonConverter))]
    public KeyGesture Gesture {
        get => _keyGesture;
        set {
            // A null assignment is dropped and the previous gesture stays, so a null argument
            // never clears it.
            if(value == null) return;
            SetProperty(ref _keyGesture, value);
        }
    }

    [ObservableProperty]
    private bool isEnabled;

    [ObservableProperty]
    private bool isGlobalEnabled;

    public HotkeyConfig() : this(HotkeyCommand.None, new KeyGesture(Key.None), false, false) { }

    /// <summary>
    /// The copy shares the source's KeyGesture object rather than creating a new one.
    /// </summary>
    public HotkeyConfig(HotkeyConfig hotkeyConfig)
        : this(hotkeyConfig.Command, hotkeyConfig.Gesture, hotkeyConfig.IsEnabled,hotkeyConfig.IsGlobalEnabled) { }

    public HotkeyConfig(HotkeyCommand command, string gesture, bool isEnabled, bool isGlobalEnabled) {
        Command = command;
        // An empty or null string gives a Key.None gesture; any other text is parsed by
        // KeyGestureConverter.
        Gesture = string.IsNullOrEmpty(gesture) ? new KeyGesture(Key.None) : (KeyGesture)new KeyGestureConverter().ConvertFromString(gesture);
        IsEnabled = isEnabled;
        IsGlobalEnabled = isGlobalEnabled;
    }

    public HotkeyConfig(HotkeyCommand command, KeyGesture gesture, bool isEnabled, bool isGlobalEnabled) {
        Command = command;
        Gesture = gesture;
        IsEnabled = isEnabled;
        IsGlobalEnabled = isGlobalEnabled;
    }
}
