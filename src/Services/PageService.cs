/*
 * Maps view-model type names to page types and resolves pages through the service provider. Four
 * pairs are registered in the constructor. A page is found by its view model's full type name: for
 * example, "CapCap.ViewModels.KeyBindingsViewModel" yields KeyBindingsPage, which the provider
 * then creates.
 */
using CapCap.Contracts.Services;
using CapCap.ViewModels;
using CapCap.Views;
using CommunityToolkit.Mvvm.ComponentModel;
using System.Windows.Controls;

namespace CapCap.Services;

public class PageService : IPageService
{
    private readonly IServiceProvider _serviceProvider;
    private readonly Dictionary<string, Type> _pages = new();

    public PageService(IServiceProvider serviceProvider)
    {
        _serviceProvider = serviceProvider;

        Configure<PresetSettingsViewModel, PresetSettingsPage>();

        Configure<TranslatorConfigurationViewModel, TranslatorConfigurationPage>();

        Configure<ImageParameterViewModel, ImageParameterPage>();

        Configure<KeyBindingsViewModel, KeyBindingsPage>();
    }

    public Type GetPageType(string key)
    {
        Type? pageType;
        // Lookups and registrations lock the same dictionary. An unknown key throws
        // ArgumentException rather than returning null.
        lock (_pages)
        {
            if (!_pages.TryGetValue(key, out pageType))
            {
                throw new ArgumentException($"Page not found: {key}. Did you forget to call PageService.Configure?");
            }
        }
        return pageType;
    }

    public Page? GetPage(string key)
    {
        Type pageType = GetPageType(key);
        // Returns null if the provider has no such service or it is not a Page.
        return _serviceProvider.GetService(pageType) as Page;
    }

    private void Configure<VM, V>()
        where VM : ObservableObject
        where V : Page
    {
        lock (_pages)
        {
            string key = typeof(VM).FullName!;
            // Both sides must be unique. A view model registered twice, or a page type already
            // paired with another key, throws, so each view model maps to exactly one page and
            // each page to one view model.
            if (_pages.ContainsKey(key))
            {
                throw new ArgumentException($"The key {key} is already configured in PageService");
            }
            Type type = typeof(V);
            if (_pages.Any(p => p.Value == type))
            {
                throw new ArgumentException($"This type is already configured with key {_pages.First(p => p.Value == type).Key}");
            }
            _pages.Add(key, type);
        }
    }
}
