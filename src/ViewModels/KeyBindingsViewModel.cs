/*
 * Builds the list of hotkey settings for display, sorted in HotkeyCommand order and resolved
 * through the configuration service.
 */
using CapCap.Contracts.Services;
using CapCap.Enums;
using CapCap.Models;
using CommunityToolkit.Mvvm.ComponentModel;

namespace CapCap.ViewModels;

public class KeyBindingsViewModel : ObservableObject
{
    public List<HotkeyConfig> Hotkeys { get; } = [];
    private readonly IAppConfigurationService _appConfigurationService;
    public KeyBindingsViewModel(IAppConfigurationService appConfigurationService)
    {
        _appConfigurationService = appConfigurationService;

        // Enum.Parse throws if a stored key is not a HotkeyCommand name; each key is then looked
        // up through GetHotkeyConfigOrDefault.
        Hotkeys = _appConfigurationService.HotkeyConfigs
        .OrderBy(item => (HotkeyCommand)Enum.Parse(typeof(HotkeyCommand), item.Key))
        .Select(item => _appConfigurationService.GetHotkeyConfigOrDefault(item.Key))
        .ToList();
    }
}
