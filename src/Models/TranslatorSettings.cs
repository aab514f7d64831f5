/*
 * Holds the translator type and the source and target language tags, turning tags into Windows
 * Language objects. Only TranslatorType raises change notifications; the tags are plain
 * properties.
 */
using CapCap.Enums;
using CommunityToolkit.Mvvm.ComponentModel;
using System.Globalization;
using Windows.Globalization;
using Windows.Media.Ocr;

namespace CapCap.Models;

public partial class TranslatorSettings : ObservableObject
{
    [ObservableProperty]
    private TranslatorType translatorType;

    public string SourceLanguageTag { get; set; }
    
    public string TargetLanguageTag { get; set; }

    public Language GetSourceLanguage() => new (SourceLanguageTag);

    public void SetSourceLanguage(CultureInfo cultureInfo)
    {
        // Null and the invariant culture, whose Name is empty, are ignored, so the tag keeps its
        // value.
        if (cultureInfo is null || cultureInfo == CultureInfo.InvariantCulture) return;

        SourceLanguageTag = cultureInfo.Name;
    }

    public Language GetTargetLanguage() => new (TargetLanguageTag);

    public void SetTargetLanguage(CultureInfo cultureInfo)
    {
        if (cultureInfo is null || cultureInfo == CultureInfo.InvariantCulture) return;

        TargetLanguageTag = cultureInfo.Name;
    }

    public TranslatorSettings()
    {
        TranslatorType = TranslatorType.Default;
        // Defaults to the first OCR recognizer language, or null when the system has none; the
        // target starts equal to it.
        SourceLanguageTag = OcrEngine.AvailableRecognizerLanguages.Any() ? OcrEngine.AvailableRecognizerLanguages.First().LanguageTag : null;
        TargetLanguageTag = SourceLanguageTag;
    }

    public TranslatorSettings(TranslatorSettings settings)
    {
        TranslatorType = settings.TranslatorType;
        SourceLanguageTag = settings.SourceLanguageTag;
        TargetLanguageTag = settings.TargetLanguageTag;
    }
}
