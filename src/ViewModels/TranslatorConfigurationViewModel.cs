/*
 * Backs the page for editing one preset's HTTP POST translator settings. On navigation it finds
 * the preset's request configuration in the configuration service's edit copy, or creates one, and
 * stores it back there. The add and remove commands then change that stored object in place. The
 * generated commands edit the header, request body and response body lists.
 */
using CapCap.Contracts.Services;
using CapCap.Contracts.ViewModels;
using CapCap.Enums;
using CapCap.Models;

using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace CapCap.ViewModels;

public partial class TranslatorConfigurationViewModel : ObservableObject, INavigationAware
{
    private readonly IAppConfigurationService _appConfigurationService;

	[ObservableProperty]
    private int selectedHeaderIndex;
    [ObservableProperty]
    private int selectedRequestIndex;
    [ObservableProperty]
    private int selectedResponseIndex;

    private long _presetID;
	[ObservableProperty]
	private HttpPostConfiguration config;

    public TranslatorConfigurationViewModel(IAppConfigurationService appConfigurationService)
    {
        _appConfigurationService = appConfigurationService;
    }

    public void OnNavigatedFrom()
    {
    }

    public void OnNavigatedTo(object parameter)
    {
        // The parameter must be a boxed long preset ID; an int or null throws ArgumentException.
        if(parameter is long p)
        {
            _presetID = p;
        }
        else
        {
            throw new ArgumentException("paramater is not long.");
        }

        var preset = _appConfigurationService.GetPresetOrDefault(_presetID);
        if (preset is not null)
        {
            var config = _appConfigurationService.GetHttpPostOrDefault(_presetID);
            if (config is not null)
            {
	            Config = config;
            }
            else
            {
                Config = new HttpPostConfiguration();
            }
            // The response content type is forced to JSON on every visit, whether the
            // configuration was loaded or new.
            Config.ResponseConfiguration.ContentType = HttpContentType.APPLICATION_JSON;

            // Writing a new CaptionConfig with the same preset and image filter keeps a freshly
            // created HttpPost under this ID; it is committed only if the service's dialog is
            // accepted.
            _appConfigurationService.SetCaptionConfig(_presetID, new CaptionConfig()
            {
                Preset = preset,
                HttpPost = Config,
                ImgParam = _appConfigurationService.GetImgParamOrDefault(_presetID),
            });
        }
        else
        {
            throw new Exception();
        }
    }

    [RelayCommand]
    private void HeaderAdd()
    {
        Config.RequestConfiguration.Headers.Add(new HttpRequestHeader());
    }

    [RelayCommand]
    private void HeaderRemove()
    {
        // A negative index, such as no selection, is skipped; the other remove commands follow the
        // same rule.
        if(SelectedHeaderIndex >= 0)
        {
	        Config.RequestConfiguration.Headers.RemoveAt(SelectedHeaderIndex);
        }
    }

    [RelayCommand]
    private void RequestAdd()
    {
        Config.RequestConfiguration.Bodies.Add(new HttpRequestBody());
    }

    [RelayCommand]
    private void RequestRemove()
    {
        if(SelectedRequestIndex >= 0)
        {
	        Config.RequestConfiguration.Bodies.RemoveAt(SelectedRequestIndex);
        }
    }

    [RelayCommand]
    private void ResponseAdd()
    {
        Config.ResponseConfiguration.Bodies.Add(new HttpResponseBody());
    }

    [RelayCommand]
    private void ResponseRemove()
    {
        if(SelectedResponseIndex >= 0)
        {
            Config.ResponseConfiguration.Bodies.RemoveAt(SelectedResponseIndex);
        }
    }
}
