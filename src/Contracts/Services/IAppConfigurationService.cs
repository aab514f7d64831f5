/*
 * Exposes the caption presets keyed by preset ID, the hotkey configurations keyed by name, and the
 * default and last edited preset IDs, with change notification. It also opens settings in a dialog
 * or on the key bindings page and edits or removes presets.
 */
using System.ComponentModel;

using CapCap.Models;

namespace CapCap.Contracts.Services;

public interface IAppConfigurationService : INotifyPropertyChanged
{
    int MaxSampleID { get; }

    bool CanExecuteSettings { get; }

    long DefaultPresetID { get; }

    long LastEditedPresetID { get; }

    IDictionary<long, CaptionConfig> CaptionConfigs { get; }

    ICollection<long> PresetIDs { get; }

    Dictionary<string, HotkeyConfig> HotkeyConfigs { get; }

    bool? OpenInDialog(object? parameter = null, bool needsUpdateDefaultID = false);

    bool? OpenInKeyBindings(object? parameter = null);

    bool RemoveCaptionConfig(long key);

    void SetEditedPresetID(long id);

    void SetCaptionConfig(long key, CaptionConfig data);

    /// <summary>
    /// The OrDefault lookups return nullable results, so callers must handle an ID or name that has
    /// no entry.
    /// </summary>
    CaptionPreset? GetPresetOrDefault(long key);

    HttpPostConfiguration? GetHttpPostOrDefault(long key);

    ImageFilterParameter? GetImgParamOrDefault(long key);

    HotkeyConfig? GetHotkeyConfigOrDefault(string key);
}
