/*
 * Keeps the app's caption presets and hotkey bindings in two forms: a committed set loaded from
 * the writable options, and a separate edit copy that settings dialogs read and change through the
 * public get, set and remove methods. Before each dialog opens, the committed set is copied into
 * the edit copy. When the dialog returns true, the two dictionaries swap references and the
 * committed set is written back to the options. CanExecuteSettings is cleared while a dialog is
 * open, so a request made meanwhile returns null without opening anything. Presets with IDs up to
 * MaxSampleID are treated as samples and are never saved.
 */
using CapCap.Contracts.Services;
using CapCap.Enums;
using CapCap.Models;
using CapCap.ViewModels;

using CommunityToolkit.Mvvm.ComponentModel;

namespace CapCap.Services;

public class AppConfigurationService : ObservableObject, IAppConfigurationService
{
    private readonly IDialogManagerService _dialogManagerService;
    private readonly IWritableOptions<AppConfig> _appConfig;

    /// <summary>
    /// Cleared for the length of a dialog call so OpenInDialog and OpenInKeyBindings cannot
    /// overlap.
    /// </summary>
    private bool _canExecuteSettings;
    private DateTime _lastUpate;
    /// <summary>
    /// Pending value from SetEditedPresetID; it reaches LastEditedPresetID only when a preset
    /// dialog is accepted.
    /// </summary>
    private long _lastEditedPresetID;

    public int MaxSampleID => 10;

    /// <summary>
    /// IDs of 10 and below count as samples: for example 7 is a sample and 11 is not.
    /// </summary>
    private bool IsSamplePresetId(long id) => id <= MaxSampleID;

    public bool CanExecuteSettings
    {
        get { return _canExecuteSettings; }
        private set { SetProperty(ref _canExecuteSettings, value); }
    }

    public DateTime LastUpdate
    {
        get { return _lastUpate; }
        private set { SetProperty(ref _lastUpate, value); }
    }

    public long DefaultPresetID { get; private set; }

    public long LastEditedPresetID { get; private set; }

	/// <summary>
	/// Committed presets keyed by ID; _captionConfigs below is the edit copy the dialog works on,
	/// and the two trade places on commit.
	/// </summary>
	public IDictionary<long, CaptionConfig> CaptionConfigs { get; private set; }
	private IDictionary<long, CaptionConfig> _captionConfigs;

    /// <summary>
    /// Keys of the edit copy, so this reflects adds and removals made during an open dialog before
    /// they are committed.
    /// </summary>
    public ICollection<long> PresetIDs => _captionConfigs.Keys;

    public Dictionary<string, HotkeyConfig> HotkeyConfigs
    {
        get => hotkeyConfigs;
        private set => SetProperty(ref hotkeyConfigs, value);
    }
    /// <summary>
    /// Edit copy of the hotkey bindings, filled by SetupHotkeyConfigs; hotkeyConfigs is the
    /// committed set behind HotkeyConfigs.
    /// </summary>
    private Dictionary<string, HotkeyConfig> _hotKeyConfigs;
    private Dictionary<string, HotkeyConfig> hotkeyConfigs = new Dictionary<string, HotkeyConfig>();
    public AppConfigurationService(
        IDialogManagerService dialogManagerService,
        IWritableOptions<AppConfig> appConfig)
    {
        _dialogManagerService = dialogManagerService;
        _appConfig = appConfig;

        LoadConfiguration();

        _captionConfigs = new Dictionary<long, CaptionConfig>();
        // Runs after LoadConfiguration has filled CaptionConfigs and after _captionConfigs exists,
        // since it copies from the one and clears the other.
        SetupEditData();
        LastUpdate = DateTime.UtcNow;

        _hotKeyConfigs = new Dictionary<string, HotkeyConfig>();

        CanExecuteSettings = true;
    }

    public bool? OpenInDialog(object? parameter = null, bool needsUpdateDefaultID = false)
    {
        bool? result = default;
        if (CanExecuteSettings)
        {
            CanExecuteSettings = false;

            // The edit copy is rebuilt before the dialog opens, so changes left from a cancelled
            // session are discarded.
            SetupEditData();
            result = _dialogManagerService.OpenInDialog(typeof(PresetSettingsViewModel).FullName!, parameter);
            // Only an explicit true commits; false or null leaves the committed presets as they
            // were.
            if (result == true)
            {
                CommitEditData();
                LastEditedPresetID = _lastEditedPresetID;
                // Passing needsUpdateDefaultID makes the preset just edited the new default.
                if (needsUpdateDefaultID) { DefaultPresetID = LastEditedPresetID; }

                LastUpdate = DateTime.UtcNow;
                SaveConfiguration();
            }

            CanExecuteSettings = true;
        }
        return result;
    }

    public bool? OpenInKeyBindings(object? parameter = null)
    {
        bool? result = default;
        if (CanExecuteSettings)
        {
            CanExecuteSettings = false;

            SetupHotkeyConfigs();
            result = _dialogManagerService.OpenInDialog(typeof(KeyBindingsViewModel).FullName!, parameter);
            if (result == true)
            {
                CommitHotkeyConfigs();
                SaveConfiguration();
            }

            CanExecuteSettings = true;
        }
        return result;
    }

    /// <summary>
    /// Rebuilds the edit copy from the committed presets, creating new Preset, HttpPost and
    /// ImgParam objects from each entry so the dialog works on objects other than the committed
    /// ones; a null HttpPost or ImgParam stays null.
    /// </summary>
    private void SetupEditData()
    {
        _captionConfigs.Clear();
        foreach (var (key, value) in CaptionConfigs)
        {
            _captionConfigs[key] = new CaptionConfig()
            {
                Preset = new CaptionPreset(value.Preset),
                HttpPost = value.HttpPost is null ? null : new HttpPostConfiguration(value.HttpPost),
                ImgParam = value.ImgParam is null ? null : new ImageFilterParameter(value.ImgParam),
            };
        }
    }

    private void LoadConfiguration()
    {
        CaptionConfigs = new Dictionary<long, CaptionConfig>();

        var jsonCaptionConfigs = _appConfig.Value.CaptionConfigs;
        if (jsonCaptionConfigs is not null && jsonCaptionConfigs.Count > 0)
        {
            foreach (var (key, value) in jsonCaptionConfigs)
            {
                // JSON keys are strings; a key that is not a valid long makes long.Parse throw.
                CaptionConfigs[long.Parse(key)] = value;
            }
        }

        // when no caption configured(empty json)
        if (CaptionConfigs.Keys.Where(id => IsSamplePresetId(id)).Count() == CaptionConfigs.Count)
        {
            // Reached when every loaded ID is a sample, e.g. IDs {1, 5}, or when nothing was
            // loaded, where 0 of 0 keys match; a fresh preset is then added under its own Id.
            var preset = new CaptionPreset();
            var config = new CaptionConfig()
            {
                Preset = preset,
            };
            CaptionConfigs.Add(preset.Id, config); // for safe.
        }

        DefaultPresetID = _appConfig.Value.DefaultPresetID;
        if (!CaptionConfigs.ContainsKey(DefaultPresetID))
        {
            // A saved default that is no longer present falls back to the first non-sample ID, or
            // to 0 when only samples exist.
            DefaultPresetID = CaptionConfigs.Keys.Where(id => !IsSamplePresetId(id)).FirstOrDefault();
        }

        LoadHotkeyConfigs();
    }

    private void SaveConfiguration()
    {
        _appConfig.UpdateAsync(appConfig =>
        {
            // Sample presets are dropped and the rest are keyed by their decimal text, so ID 12 is
            // stored as "12", the form long.Parse reads back on load.
            var captionConfigs = new Dictionary<string, CaptionConfig>();
            foreach (var (key, value) in CaptionConfigs)
            {
                if (!IsSamplePresetId(key))
                {
                    captionConfigs[key.ToString()] = value;
                }
            }
            
            appConfig.CaptionConfigs = captionConfigs;
            appConfig.DefaultPresetID = DefaultPresetID;

            appConfig.HotkeyConfigs = HotkeyConfigs;
        });
    }

    /// <summary>
    /// Swaps references instead of copying: the accepted edit copy becomes committed and the old
    /// committed dictionary becomes the next edit copy, which SetupEditData clears before reuse.
    /// </summary>
    private void CommitEditData()
    {
        var tmp = _captionConfigs;
        _captionConfigs = CaptionConfigs;
        CaptionConfigs = tmp;
    }

    /// <summary>
    /// This and the accessors below all work on the edit copy, so their changes take effect only if
    /// the dialog is accepted; the getters return null for an unknown key instead of throwing.
    /// </summary>
    public bool RemoveCaptionConfig(long key) => _captionConfigs.Remove(key);

    public void SetEditedPresetID(long id)
    {
        _lastEditedPresetID = id;
    }

    public void SetCaptionConfig(long key, CaptionConfig data)
    {
        _captionConfigs[key] = data;
    }

    public CaptionPreset? GetPresetOrDefault(long key)
    {
        if (!_captionConfigs.ContainsKey(key)) { return null; }

        return _captionConfigs[key].Preset;
    }

    public HttpPostConfiguration? GetHttpPostOrDefault(long key)
    {
        if (!_captionConfigs.ContainsKey(key)) { return null; }

        return _captionConfigs[key].HttpPost;
    }

    public ImageFilterParameter? GetImgParamOrDefault(long key)
    {
        if (!_captionConfigs.ContainsKey(key)) { return null; }

        return _captionConfigs[key].ImgParam;
    }

    private void LoadHotkeyConfigs()
    {
        // The stored bindings are copied into a new dictionary so later edits do not change the
        // options value directly.
        HotkeyConfigs = _appConfig.Value.HotkeyConfigs is not null
            ? new Dictionary<string, HotkeyConfig>(_appConfig.Value.HotkeyConfigs)
            : new Dictionary<string, HotkeyConfig>();

        // TryAdd leaves any saved binding in place and only fills in commands missing from the
        // file, each with its default Ctrl+Alt key.
        HotkeyConfigs.TryAdd(HotkeyCommand.NewCaption.ToString(), new HotkeyConfig(HotkeyCommand.NewCaption, "Ctrl+Alt+N", false, true));
        HotkeyConfigs.TryAdd(HotkeyCommand.Reload.ToString(), new HotkeyConfig(HotkeyCommand.Reload, "Ctrl+Alt+R", false, true));
        HotkeyConfigs.TryAdd(HotkeyCommand.IgnoreRepeat.ToString(), new HotkeyConfig(HotkeyCommand.IgnoreRepeat, "Ctrl+Alt+I", false, true));
        HotkeyConfigs.TryAdd(HotkeyCommand.HideCaption.ToString(), new HotkeyConfig(HotkeyCommand.HideCaption, "Ctrl+Alt+D", false, true));
    }

    private void SetupHotkeyConfigs()
    {
        _hotKeyConfigs.Clear();
        foreach (var (key, value) in HotkeyConfigs)
        {
            // Each binding is rebuilt as a new HotkeyConfig so edits in the key bindings dialog
            // don't touch the committed entries.
            _hotKeyConfigs[key] = new HotkeyConfig(value);
        }
    }

    private void CommitHotkeyConfigs()
    {
        // The edit copy is committed only if it holds exactly the committed keys; a changed count
        // or a missing key returns without committing, e.g. 4 committed keys against 4 edit keys
        // with one renamed is rejected.
        if (HotkeyConfigs.Count != _hotKeyConfigs.Count) { return; }
        foreach (var key in HotkeyConfigs.Keys)
        {
            if (!_hotKeyConfigs.ContainsKey(key)) { return; }
        }

        var tmp = _hotKeyConfigs;
        _hotKeyConfigs = HotkeyConfigs;
        HotkeyConfigs = tmp;
    }

    /// <summary>
    /// Reads the edit copy, so it returns null for every key until SetupHotkeyConfigs has run.
    /// </summary>
    public HotkeyConfig? GetHotkeyConfigOrDefault(string key)
    {
        if (!_hotKeyConfigs.ContainsKey(key)) { return null; }

        return _hotKeyConfigs[key];
    }
}
