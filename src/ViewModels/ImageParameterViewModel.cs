/*
 * Lets the user capture a screen area, tune image filters for a preset and preview the filtered
 * image, with optional text recognition on the result. Filter toggles and the gamma value write
 * into the shared Parameter object and restart a one-shot 1.5-second timer, so a burst of quick
 * changes leads to one reprocessing run. When the timer fires, UpdateAsync runs on the UI
 * dispatcher: it filters BeforeImage into AfterImage, sizes the preview and hands the result to
 * the recognizer. OnNavigatedTo must run first, since it loads Parameter, the recognizer and the
 * layout settings for the chosen preset.
 */
using System.Timers;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using CapCap.Contracts.Services;
using CapCap.Contracts.ViewModels;
using CapCap.Enums;
using CapCap.Helpers;
using CapCap.Messages;
using CapCap.Models;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Timer = System.Timers.Timer;

namespace CapCap.ViewModels;

public partial class ImageParameterViewModel : ObservableObject, INavigationAware
{
    private readonly IAppConfigurationService _appConfigurationService;
    private readonly IAreaSettingService _areaSettingService;
    /// <summary>
    /// Each restart pushes the update 1500 ms past the latest change.
    /// </summary>
    private readonly Timer _updateTimer = new(1500) { AutoReset = false };
    [ObservableProperty]
    private double imageMaxWidth;
    [ObservableProperty]
    private double imageMaxHeight;
    [ObservableProperty]
    private double imageScale = 1.0;
    [ObservableProperty]
    private ImageProcessor imageProcessor;
    [ObservableProperty]
    private TextRecognizer textRecognizer;
    [ObservableProperty]
    private BitmapSource? afterImage;
    [ObservableProperty]
    private bool isEnabledGamma = false;
    [ObservableProperty]
    private double gamma10;
    [ObservableProperty]
    private double gamma = 1;
    [ObservableProperty]
    private bool isEnabledDilate;
    [ObservableProperty]
    private bool isEnabledContrast;
    [ObservableProperty]
    private bool isEnabledOtsu;
    [ObservableProperty]
    private bool isEnabledResize;
    [ObservableProperty]
    private ImageFilterParameter parameter;
    [ObservableProperty]
    private string correctText = string.Empty;
    private long _presetID;
    private LayoutMode _mode;
    private LayoutOption _option;

    public ImageParameterViewModel(IAppConfigurationService appConfigurationService,
        IAreaSettingService areaSettingService)
    {
        _appConfigurationService = appConfigurationService;
        _areaSettingService = areaSettingService;
        ImageProcessor = new();

        _updateTimer.AutoReset = false;
    }

    private void RestartTimer()
    {
        // A running timer is only stopped and restarted; the handler is attached only when the
        // timer is idle, because UpdateTimer_Elapsed detaches it after each firing, so one pending
        // run holds one subscription.
        if (_updateTimer.Enabled)
        {
            _updateTimer.Stop();
        }
        else
        {
            _updateTimer.Elapsed += UpdateTimer_Elapsed;
        }

        _updateTimer.Start();
    }

    private async void UpdateTimer_Elapsed(object? sender, ElapsedEventArgs e)
    {
        _updateTimer.Elapsed -= UpdateTimer_Elapsed;
        // On the UI thread, so that it never uses the image processor together with a capture
        await Application.Current.Dispatcher.Invoke(UpdateAsync);
    }

    [RelayCommand]
    private void OnMouseWheel(MouseWheelEventArgs e)
    {
        // Each wheel step changes the zoom by 0.1; starting from 1.0 it stays roughly between 0.2
        // and 2.0.
        switch (e.Delta)
        {
            // 拡大
            case > 0 when ImageScale < 2:
                ImageScale += 0.1;
                return;
            // 縮小
            case < 0 when ImageScale > 0.2:
                ImageScale -= 0.1;
                break;
        }
    }

    [RelayCommand]
    private void Capture()
    {
        WeakReferenceMessenger.Default.Send(new WindowStateMessage(WindowState.Minimized));
        // The area is captured only when SetupArea succeeds, but the window is restored either
        // way.
        if (_areaSettingService.SetupArea())
        {
            ImageProcessor.CaptureAndSet(_areaSettingService.ScreenArea);
            ImageProcessor.FreezeBeforeImage();
            ImageScale = 1.0;
            UpdateAsync();
        }

        WeakReferenceMessenger.Default.Send(new WindowStateMessage(WindowState.Normal));
    }

    [RelayCommand]
    private async Task UpdateAsync()
    {
        if (ImageProcessor.BeforeImage is not null)
        {
            // Parameter is loaded by OnNavigatedTo, so navigation must come before any update.
            ImageProcessor.SetupFilter(Parameter);
            ImageProcessor.Process();
            ImageProcessor.FreezeAfterImage();
            AfterImage = ImageProcessor.AfterImage;
            (ImageMaxWidth, ImageMaxHeight) = (AfterImage.Width, AfterImage.Height);

            // Recognition is skipped when no recognizer could be created for the preset's source
            // language.
            if (TextRecognizer is not null)
            {
                await TextRecognizer.RecognizeAsync(await AfterImage.ToSoftwareBitmapAsync(), _mode, _option);
            }
        }
    }

    public void OnNavigatedTo(object parameter)
    {
        // Navigation must pass the preset ID as a long; any other type throws.
        if (parameter is long presetId)
        {
            _presetID = presetId;
        }
        else
        {
            throw new ArgumentException("paramater is not long.");
        }

        var preset = _appConfigurationService.GetPresetOrDefault(_presetID);
        if (preset is not null)
        {
            var param = _appConfigurationService.GetImgParamOrDefault(_presetID);
            // A preset without saved filter settings starts from new settings with grayscale
            // enabled.
            if (param is null)
            {
                param = new()
                {
                    IsEnabledGrayScale = true,
                };
            }
            // Assigning Parameter fires OnParameterChanged, which syncs the toggles from it.
            Parameter = param;
            // The caption config gets the same Parameter object that the filter handlers later
            // change.
            _appConfigurationService.SetCaptionConfig(_presetID, new()
            {
                Preset = preset,
                HttpPost = _appConfigurationService.GetHttpPostOrDefault(_presetID),
                ImgParam = Parameter
            });

            TextRecognizer = TextRecognizer.TryCreateFromLanguage(preset.TranslatorSettings.GetSourceLanguage());

            _mode = preset.CaptionSettings.Mode;
            _option = preset.CaptionSettings.Option;
        }
        else
        {
            throw new Exception();
        }
    }

    public void OnNavigatedFrom()
    {
    }

    partial void OnIsEnabledGammaChanged(bool value)
    {
        // -1 marks a disabled filter; enabling writes the current Gamma back.
        Parameter.Gamma = value ? Gamma : -1;
        RestartTimer();
    }

    partial void OnGamma10Changed(double value)
    {
        // Gamma10 is the log-scale value: 0 gives gamma 1, -1 gives 0.1 and 1 gives 10.
        Gamma = Math.Pow(10, value);
    }

    partial void OnGammaChanged(double value)
    {
        // The generated setters raise changes only for a new value, so this handler and
        // OnGamma10Changed stop calling each other once the two values agree.
        Gamma10 = Math.Log10(value);
        if (IsEnabledGamma)
        {
            Parameter.Gamma = value;
            RestartTimer();
        }
    }

    partial void OnIsEnabledDilateChanged(bool value)
    {
        Parameter.DilateIterations = value ? 1 : -1;
        RestartTimer();
    }

    partial void OnIsEnabledContrastChanged(bool value)
    {
        // Enabling contrast uses the fixed value 5.
        Parameter.Contrust = value ? 5 : -1;
        RestartTimer();
    }

    partial void OnIsEnabledOtsuChanged(bool value)
    {
        Parameter.IsEnabledOtsu = value;
        RestartTimer();
    }

    partial void OnIsEnabledResizeChanged(bool value)
    {
        Parameter.ScaleFactor = value ? 2 : -1;
        RestartTimer();
    }

    partial void OnParameterChanged(ImageFilterParameter value)
    {
        // Gamma is set before IsEnabledGamma so that, if enabling fires OnIsEnabledGammaChanged,
        // it writes the loaded gamma and not the previous one. A toggle that flips also runs its
        // handler, which writes its fixed value back: a saved DilateIterations of 3, loaded while
        // dilation was off, becomes 1.
        Gamma = Parameter.Gamma > 0 ? Parameter.Gamma : 1;
        IsEnabledGamma = Parameter.Gamma > 0;
        IsEnabledDilate = Parameter.DilateIterations > 0;
        IsEnabledContrast = Parameter.Contrust > 0;
        IsEnabledOtsu = Parameter.IsEnabledOtsu;
        IsEnabledResize = Parameter.ScaleFactor > 0;
    }
}
