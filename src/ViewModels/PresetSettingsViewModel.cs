/*
 * Keeps an observable list of caption presets in step with the configuration service. The
 * constructor loads the non-sample presets in ascending ID order and selects the default one.
 * Commands copy, add or remove presets and write or delete their configs, and toggling
 * IsEnabledSample inserts or removes the sample presets at the front. Selecting a preset loads its
 * font size and cultures into the bound properties and records it as the edited preset, and later
 * changes to those properties are written back into that preset's settings.
 */
using CapCap.Contracts.Services;
using CapCap.Contracts.ViewModels;
using CapCap.Enums;
using CapCap.Helpers;
using CapCap.Models;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using Windows.Foundation;
using Windows.Globalization;
using Windows.Media.Ocr;

namespace CapCap.ViewModels;

public partial class PresetSettingsViewModel : ObservableObject, INavigationAware
{
    #region [Fields]
    private readonly INavigationService _navigationService;
    private readonly IAppConfigurationService _appConfigurationService;

    [ObservableProperty]
    private ObservableCollection<CaptionPreset> presets;

    [ObservableProperty]
    private CaptionPreset selectedPreset;

    [ObservableProperty]
    private double selectedFontSize;

    [ObservableProperty]
    private CultureInfo selectedSourceCulture;

    [ObservableProperty]
    private CultureInfo selectedTargetCulture;

    [ObservableProperty]
    private bool isEnabledSample;
    #endregion

    #region [API]
    public List<CultureInfo> SourceCultures { get; init; }

    public List<CultureInfo> TargetCultures { get; init; }
    #endregion

    #region [Constructors]
    public PresetSettingsViewModel(INavigationService navigationService, IAppConfigurationService appConfigurationService)
    {
        _navigationService = navigationService;
        _appConfigurationService = appConfigurationService;

        // Each OCR language tag is turned into a specific culture and then reduced to its parent,
        // and Distinct then merges tags that share the same parent, so the list holds one entry
        // per language.
        SourceCultures = new List<CultureInfo>(
            OcrEngine.AvailableRecognizerLanguages.Select(x =>
            CultureInfo.CreateSpecificCulture(x.LanguageTag).Parent).Distinct());

        // Any neutral culture except the invariant one can be a translation target.
        TargetCultures = new List<CultureInfo>(
            CultureInfo.GetCultures(CultureTypes.NeutralCultures).Where(x =>
            x != CultureInfo.InvariantCulture));

        Presets = new();
        // Sample IDs are left out here and are only added when IsEnabledSample turns true.
        foreach (long id in _appConfigurationService.PresetIDs.Where(id => !IsSamplePresetID(id)).OrderBy(id => id))
        {
            if (_appConfigurationService.GetPresetOrDefault(id) is CaptionPreset preset)
                Presets.Add(preset);
        }

        // If no loaded preset has the default ID, the selection stays null and the change handler
        // does nothing.
        SelectedPreset = Presets.Where(preset =>
            preset?.Id == _appConfigurationService.DefaultPresetID).FirstOrDefault();
    }
    #endregion

    #region [Methods/Private]
    /// <summary>
    /// An ID counts as a sample when it is at or below MaxSampleID.
    /// </summary>
    private bool IsSamplePresetID(long id) => id <= _appConfigurationService.MaxSampleID;
    #endregion

    #region [Commands]
    [RelayCommand]
    private void NavigateToTranslatorConfig() => _navigationService.NavigateTo(
        typeof(TranslatorConfigurationViewModel).FullName!, SelectedPreset?.Id);

    [RelayCommand]
    private void NavigateToImageParameter() => _navigationService.NavigateTo(
       typeof(ImageParameterViewModel).FullName!, SelectedPreset?.Id);

    [RelayCommand]
    private void CopyPreset()
    {
        int index = Presets.IndexOf(SelectedPreset);
        if (index == -1)
            return;

        var copiedPreset = new CaptionPreset(Presets[index]);
        long sourcePresetID = copiedPreset.Id;
        // The copy gets its ID from the current UTC ticks before it is selected, so the selection
        // handler records the new ID and not the source's.
        copiedPreset.Id = DateTime.UtcNow.Ticks;
        SelectedPreset = copiedPreset;
        Presets.Add(SelectedPreset);

        // The source's HTTP post and image parameters are read before the new config is written,
        // and each one that exists is wrapped in a new instance for the copy.
        var httpPost = _appConfigurationService.GetHttpPostOrDefault(sourcePresetID);
        var imageParameter = _appConfigurationService.GetImgParamOrDefault(sourcePresetID);

        _appConfigurationService.SetCaptionConfig(SelectedPreset.Id, new CaptionConfig()
        {
            Preset = SelectedPreset,
            HttpPost = httpPost == null ? null : new(httpPost),
            ImgParam = imageParameter == null ? null : new(imageParameter),
        });
    }

    [RelayCommand]
    private void AddPreset()
    {
        SelectedPreset = new CaptionPreset();
        Presets.Add(SelectedPreset);
        // The new config has no HTTP post, and its image parameters keep their default.
        _appConfigurationService.SetCaptionConfig(SelectedPreset.Id, new CaptionConfig()
        {
            Preset = SelectedPreset,
            HttpPost = null,
        });
    }

    [RelayCommand]
    private void RemovePreset()
    {
        // Sample presets are never removed, and at least one non-sample preset must remain. For
        // example, with 2 samples shown and 3 presets in all, 3 <= 2 + 1, so removal is refused.
        if (IsSamplePresetID(SelectedPreset.Id))
            return;

        if (Presets.Count <= Presets.Where(x => IsSamplePresetID(x.Id)).Count() + 1)
            return;

        int index = Presets.IndexOf(SelectedPreset);
        if (index == -1)
            return;

        _appConfigurationService.RemoveCaptionConfig(SelectedPreset.Id);
        // The selection moves to the next item, or to the previous one when the last item is
        // removed, before RemoveAt so the index still points at the removed preset. For example,
        // removing index 2 of 3 selects index 1.
        SelectedPreset = index == Presets.Count - 1 ? Presets[index - 1] : Presets[index + 1];
        Presets.RemoveAt(index);
    }

    [RelayCommand]
    private void ToggleLayoutOption(LayoutOption option)
    {
        // XOR flips the bits of the given option, so the same command both sets and clears it.
        if (SelectedPreset != null)
            SelectedPreset.CaptionSettings.Option ^= option;
    }
    #endregion

    #region [Event Handlers]
    public void OnNavigatedTo(object parameter)
    {
        // Only a long parameter changes the selection, and an ID that matches no preset sets it to
        // null.
        if (parameter is long id)
        {
            SelectedPreset = Presets.Where(preset => preset?.Id == id).FirstOrDefault();
        }
    }

    public void OnNavigatedFrom() { }
    #endregion

    #region [Change Handlers]
    partial void OnSelectedPresetChanged(CaptionPreset value)
    {
        if (value != null)
        {
            SelectedFontSize = value.CaptionSettings.FontSize;
            // Regional tags are reduced to their neutral parent so they match entries in the
            // culture lists, for example "ja-JP" becomes "ja". Setting these properties also runs
            // their change handlers, which write the culture back into the preset.
            var sourceCulture = new CultureInfo(value.TranslatorSettings.SourceLanguageTag);
            SelectedSourceCulture = sourceCulture.IsNeutralCulture ? sourceCulture : sourceCulture.Parent;

            var targetCulture = new CultureInfo(value.TranslatorSettings.TargetLanguageTag);
            SelectedTargetCulture = targetCulture.IsNeutralCulture ? targetCulture : targetCulture.Parent;
            _appConfigurationService.SetEditedPresetID(value.Id);
        }
    }

    partial void OnSelectedFontSizeChanged(double value)
    {
        if (SelectedPreset?.CaptionSettings is CaptionSettings captionSettings)
        {
            captionSettings.FontSize = value;
            // The outline thickness follows log10 of the font size: size 10 gives 1, and size 100
            // gives 2.
            captionSettings.OutlineThickness = Math.Log10(value);
        }
    }

    partial void OnSelectedSourceCultureChanged(CultureInfo value)
    {
        SelectedPreset?.TranslatorSettings?.SetSourceLanguage(value);
    }

    partial void OnSelectedTargetCultureChanged(CultureInfo value)
    {
        SelectedPreset?.TranslatorSettings?.SetTargetLanguage(value);
    }

    partial void OnIsEnabledSampleChanged(bool value)
    {
        if (value)
        {
            // The samples are inserted at index 0 in descending ID order, so they end up ascending
            // at the front. For example, IDs 1, 2, 3 inserted as 3, 2, 1 give 1, 2, 3.
            foreach (long id in _appConfigurationService.PresetIDs.Where(id =>
                IsSamplePresetID(id)).OrderByDescending(id => id))
            {
                if (_appConfigurationService.GetPresetOrDefault(id) is CaptionPreset preset)
                    Presets.Insert(0, preset);
            }
        }
        else
        {
            // The loop walks backward so RemoveAt does not shift items it has not yet visited. A
            // selected sample hands the selection to a neighbour first. If that neighbour is also
            // a sample, the selection moves again when the loop reaches it.
            for (int i = Presets.Count - 1; i >= 0; i--)
            {
                if (IsSamplePresetID(Presets[i].Id))
                {
                    if (SelectedPreset?.Id == Presets[i].Id && Presets.Count > 1)
                    {
                        SelectedPreset = i == Presets.Count - 1
                            ? Presets[i - 1]
                            : Presets[i + 1];
                    }

                    Presets.RemoveAt(i);
                }
            }
        }
    }
    #endregion
}
