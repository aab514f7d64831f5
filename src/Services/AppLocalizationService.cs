/*
 * Swaps the application's language resources between Japanese and English and looks up localized
 * strings by key from the resulting resource dictionary.
 */
using System.Windows;

using CapCap.Contracts.Services;

using Windows.UI.Notifications;

namespace CapCap.Services;

public class AppLocalizationService : IAppLocalizationService
{
    private ResourceDictionary _resourceDictionary = null!;
    public string LanguageTag { get; private set; } = null!;

    public void Initialize(ResourceDictionary resourceDictionary, string? languageTag)
    {
        _resourceDictionary = resourceDictionary;
        SetupLanguageDictionary(languageTag!);
    }

    public void Initialize(ResourceDictionary resourceDictionary)
    {
        // Uses the first language in the user's Windows preference list.
        var languageTag = Windows.System.UserProfile.GlobalizationPreferences.Languages[0];
        Initialize(resourceDictionary, languageTag);
    }

    private void SetupLanguageDictionary(string languageTag)
    {
        LanguageTag = languageTag;

        // Removes only the first merged dictionary from /Resources/Language_, so calling this
        // again replaces the language rather than stacking both.
        for (int i = 0; i < _resourceDictionary.MergedDictionaries.Count; i++)
        {
            if (_resourceDictionary.MergedDictionaries[i].Source.OriginalString.StartsWith("/Resources/Language_"))
            {
                _resourceDictionary.MergedDictionaries.RemoveAt(i);
                break;
            }
        }
        // Only an exact "ja" selects Japanese; any other tag, including "ja-JP", gets English.
        _resourceDictionary.MergedDictionaries.Add(new ResourceDictionary
        {
            Source = LanguageTag == "ja" ? new Uri("/Resources/Language_ja.xaml", UriKind.Relative) : new Uri("/Resources/Language_en.xaml", UriKind.Relative)
    });
    }

    public ResourceDictionary GetResourceDictionary() => _resourceDictionary;

    public string this[string key]
    {
        // A resource that is not a string makes the cast throw.
        get => (string)_resourceDictionary[key];
    }
}
