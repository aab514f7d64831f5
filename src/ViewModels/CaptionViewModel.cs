/*
 * Drives a caption window that captures a screen area, reads text from the captured image,
 * translates it and shows the result with a scrollable backlog. A reload (timer, hotkey or
 * command) goes through CaptionReloadAsync, which captures and optionally filters the image into
 * CapturedImage; OnCapturedImageChanged runs text recognition; the recognizer's RecognizedText
 * reaches OriginalText, whose setter starts translation; the translator's TranslatedText reaches
 * TranslatedText, whose setter enqueues the pair and refreshes DisplayText. Assigning Preset
 * rebuilds the filter, recognizer, translator and screenshot mode. In Repeat mode a 500 ms timer
 * reloads continuously, and a one-second timer debounces recognition results. OnClosing unhooks
 * all handlers and disposes the timers and clients.
 */
using System.ComponentModel;
using System.Net.Http;
using System.Runtime.InteropServices;
using System.Timers;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;

using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

using CapCap.Contracts.Model;
using CapCap.Contracts.Services;
using CapCap.Enums;
using CapCap.Helpers;
using CapCap.Models;

using Timer = System.Timers.Timer;

namespace CapCap.ViewModels;

public partial class CaptionViewModel : ObservableObject
{
    private readonly IAppConfigurationService _appConfigurationService;
    private readonly IAreaSettingService _areaSettingService;
    private readonly IHttpClinetService _httpClinetService;
    private readonly IAppNotificationService _appNotificationService;

    /// <summary>
    /// Holds the capture area (RockArea) and the caption placement; changes to its AnchoredArea are
    /// copied back into CaptionLeft and CaptionTop by AnchoredRegion_AnchoredAreaChanged.
    /// </summary>
    private readonly AnchoredRegion _anchoredRegion;
    /// <summary>
    /// Set in OnPresetChanged only when the preset uses the Basic filter and has an ImgParam; it
    /// decides whether the filtered AfterImage or the raw BeforeImage is shown and recognized.
    /// </summary>
    private bool _canImageProcess = false;
    private readonly ImageProcessor _imageProcessor;
    /// <summary>
    /// Stays null when TryCreateFromLanguage fails for the source language; OnCapturedImageChanged
    /// then skips recognition.
    /// </summary>
    private TextRecognizer? _textRecognizer = null;
    private CloudTranslatorClient? _translatorClient = null;
    /// <summary>
    /// Fires every 500 ms, but it is started with AutoReset only in Repeat mode, and each tick
    /// reloads only while CanRepeatReload holds.
    /// </summary>
    private Timer _reloadTimer = new(500);

    /// <summary>
    /// One-shot debounce used in Repeat mode; each new recognition result restarts it, so
    /// OriginalText is updated only after one second passes without another result.
    /// </summary>
    private Timer _chatteringTimer = new(1000);

    /// <summary>
    /// Serializes subscribing, starting, stopping and disposing the debounce timer between its
    /// Elapsed thread, the recognizer handler and OnClosing.
    /// </summary>
    private readonly object _timerLock = new();

    /// <summary>
    /// True until the first recognition result after a capture setup arrives; that result skips the
    /// debounce, and while it is pending repeat reloads and overlap collapsing are suspended.
    /// </summary>
    private bool _isFirstCapture = true;
    /// <summary>
    /// The preset's HttpPost configuration, handed to each new CloudTranslatorClient.
    /// </summary>
    private object? _config = null;

    [ObservableProperty]
    private KeyGesture? _reloadGesture;

    [ObservableProperty]
    private bool _isEnabledReloadGesture;

    [ObservableProperty]
    private KeyGesture? _ignoreRepeatGesture;

    [ObservableProperty]
    private bool _isEnabledIgnoreRepeatGesture;

    [ObservableProperty]
    private KeyGesture? _hideGesture;

    [ObservableProperty]
    private bool _isEnabledHideGesture;

    [ObservableProperty]
    private CaptionPreset? _preset;

    [ObservableProperty]
    private ScreenshotMode _screenshotMode;

    [ObservableProperty]
    private bool _isCaptionCollapsed = false;

    [ObservableProperty]
    private double _captionLeft;

    [ObservableProperty]
    private double _captionTop;

    [ObservableProperty]
    private double _captionRight;

    [ObservableProperty]
    private double _borderWidth;

    [ObservableProperty]
    private BitmapSource? _capturedImage;

    [ObservableProperty]
    private string _displayText = string.Empty;

    /// <summary>
    /// Set by the owning view; Close invokes it.
    /// </summary>
    public System.Action? CloseWindow { get; set; }

    /// <summary>
    /// The setter does nothing for an unchanged value, so the same text is never sent for
    /// translation twice in a row; a new value starts translation without waiting for it.
    /// </summary>
    public string OriginalText
    {
        get => _originalText!;
        set
        {
            if (_originalText == value)
                return;
            _originalText = value;

            OnOriginalTextChanged(value);
        }
    }

    /// <summary>
    /// The setter ignores an unchanged value; a new one is added to the backlog and displayed
    /// through OnTranslatedTextChanged.
    /// </summary>
    public string TranslatedText
    {
        get => _translatedText!;
        set
        {
            if (_translatedText == value)
                return;
            _translatedText = value;

            OnTranslatedTextChanged(value);
        }
    }

    /// <summary>
    /// Screen rectangle handed to the image capture, while CaptureArea is the rectangle used for
    /// placing the caption.
    /// </summary>
    public Rect CaptureScreenArea { get; set; }

    public Rect CaptureArea
    {
        get => _anchoredRegion.RockArea;
        private set => _anchoredRegion.RockArea = value;
    }

    /// <summary>
    /// Chooses translated (true) or original (false) text for DisplayText; toggled by a middle
    /// click.
    /// </summary>
    private bool ShouldDisplayTranslated { get; set; } = true;

    private string? _originalText;

    private string? _translatedText;

    private readonly BacklogQueue _backlogQueue;

    /// <summary>
    /// Zero shows the newest entry; any positive value is backlog mode, which shows an older entry
    /// and makes CaptionReloadAsync return without capturing.
    /// </summary>
    private int _backlogIndex = 0;

    private bool _isMenuOpen = false;

    private bool _shouldIgnoreRepeat = false;

    private bool _isOnClose = false;

    /// <summary>
    /// Caption position at mouse press, compared on release to tell a drag from a plain click.
    /// </summary>
    private Point _moveBeginPoint = new(0.0, 0.0);

    /// <summary>
    /// In Overlap mode the caption sits over the captured area, so it must be collapsed before
    /// capturing; the first capture after setup is exempt.
    /// </summary>
    private bool ShouldCaptureInOvelapMode => ScreenshotMode == ScreenshotMode.Overlap && !_isFirstCapture;

    /// <summary>
    /// Every condition must hold for a timer tick to reload: settings executable, no open menu,
    /// first result already received, caption visible and repeat not paused by the ignore-repeat
    /// hotkey.
    /// </summary>
    private bool CanRepeatReload => _appConfigurationService.CanExecuteSettings
                                        && !_isMenuOpen
                                        && !_isFirstCapture
                                        && !IsCaptionCollapsed
                                        && !_shouldIgnoreRepeat;

    public CaptionViewModel(IAppConfigurationService appConfigurationService,
                            IAreaSettingService areaSettingService,
                            IHttpClinetService httpClinetService,
                            IAppNotificationService appNotificationService)
    {
        _appConfigurationService = appConfigurationService;
        _areaSettingService = areaSettingService;
        _httpClinetService = httpClinetService;
        _appNotificationService = appNotificationService;

        // Backlog capacity of 11 entries.
        _backlogQueue = new(11);
        _imageProcessor = new();
            
        var presetID = _appConfigurationService.DefaultPresetID;

        // Auto anchoring with a 10-unit margin, used to place the caption just above the capture
        // area.
        _anchoredRegion = new()
        {
            AnchorStyle = AnchorStyles.Auto,
            AreaMargin = 10
        };

        // Assigning Preset runs OnPresetChanged, which builds the recognizer, translator and
        // filter and may start the reload timer; an unknown default preset ID leaves Preset null
        // and nothing is built.
        this.Preset = _appConfigurationService.CaptionConfigs.TryGetValue(presetID, out var config)
                        ? config.Preset!
                        : null;

        _anchoredRegion.PropertyChanged += AnchoredRegion_AnchoredAreaChanged;
        _reloadTimer.Elapsed += ReloadTimer_Elapsed;
        _appConfigurationService.PropertyChanged += AppConfigurationService_PropertyChanged;

        // Each gesture is Key.None unless its hotkey configuration exists and is both enabled and
        // globally enabled.
        this.ReloadGesture = this.GetGlobalHotkey(HotkeyCommand.Reload);
        this.IsEnabledReloadGesture = this.IsGlobalHotkey(HotkeyCommand.Reload);

        this.IgnoreRepeatGesture = this.GetGlobalHotkey(HotkeyCommand.IgnoreRepeat);
        this.IsEnabledIgnoreRepeatGesture = this.IsGlobalHotkey(HotkeyCommand.IgnoreRepeat);

        this.HideGesture = this.GetGlobalHotkey(HotkeyCommand.HideCaption);
        this.IsEnabledHideGesture = this.IsGlobalHotkey(HotkeyCommand.HideCaption);
    }

    private bool IsBacklogMode(int index) => index > 0;

    /// <summary>
    /// Runs on a timer thread; the reload task is started and not awaited.
    /// </summary>
    private void ReloadTimer_Elapsed(object? sender, ElapsedEventArgs e)
    {
        if (this.CanRepeatReload)
        {
            CaptionReloadAsync();
        }
    }

    /// <summary>
    /// Stopping and unsubscribing under the lock lets the next result in
    /// TextRecognizer_PropertyChanged subscribe exactly once again; the latest recognized text then
    /// becomes OriginalText.
    /// </summary>
    private void ChatteringTimer_Elapsed(object? sender, ElapsedEventArgs e)
    {
        lock (_timerLock)
        {
            _chatteringTimer.Stop();
            _chatteringTimer.Elapsed -= ChatteringTimer_Elapsed;
        }

        this.OriginalText = _textRecognizer!.RecognizedText!;
    }

    private void CleanupTextRecognizer()
    {
        if (_textRecognizer is not null)
        {
            _textRecognizer.PropertyChanged -= TextRecognizer_PropertyChanged;
            _textRecognizer = null;
        }
    }

    /// <summary>
    /// The old recognizer is always detached first, so a failed creation leaves no recognizer
    /// rather than one for the previous language.
    /// </summary>
    private void ReplaceTextRecognizer(Windows.Globalization.Language language)
    {
        CleanupTextRecognizer();

        var recognizer = TextRecognizer.TryCreateFromLanguage(language);
        if (recognizer is not null)
        {
            recognizer.PropertyChanged += TextRecognizer_PropertyChanged;
            _textRecognizer = recognizer;
        }
    }

    private void CleanupTranslatorClient()
    {
        if (_translatorClient is not null)
        {
            _translatorClient.PropertyChanged -= TranslatorClient_PropertyChanged;
            _translatorClient.Dispose();
            _translatorClient = null;
        }
    }

    /// <summary>
    /// With null settings the client is still created, just with a null translator; the previous
    /// client is detached and disposed first.
    /// </summary>
    private void ReplaceTranslatorClinet(TranslatorSettings? settings)
    {
        CleanupTranslatorClient();

        var translator = settings is not null
                        ? EnumExtend.Construct(settings.TranslatorType,
                                               settings.GetSourceLanguage(),
                                               settings.GetTargetLanguage())
                        : null;

        var client = new CloudTranslatorClient(_httpClinetService, translator, _config);
        if (client is not null)
        {
            client.PropertyChanged += TranslatorClient_PropertyChanged;
            _translatorClient = client;
        }
    }

    /// <summary>
    /// Only AnchoredArea changes are mirrored, and only its position, not its size.
    /// </summary>
    private void AnchoredRegion_AnchoredAreaChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(AnchoredRegion.AnchoredArea))
        {
            this.CaptionLeft = _anchoredRegion.AnchoredArea.Left;
            this.CaptionTop = _anchoredRegion.AnchoredArea.Top;
        }
    }

    private KeyGesture GetGlobalHotkey(HotkeyCommand command)
    {
        if (_appConfigurationService.HotkeyConfigs.TryGetValue(command.ToString(), out var config))
        {
            return this.IsGlobalHotkey(command) ? config.Gesture! : new(Key.None);
        }
        return new(Key.None);
    }

    private bool IsGlobalHotkey(HotkeyCommand command)
    {
        if (_appConfigurationService.HotkeyConfigs.TryGetValue(command.ToString(), out var config))
        {
            // Both flags are required; a missing configuration counts as not global.
            return config.IsEnabled & config.IsGlobalEnabled;
        }
        return false;
    }

    /// <summary>
    /// On LastUpdate the current preset is reloaded from configuration; the generated Preset setter
    /// runs OnPresetChanged only when the new value differs from the current one.
    /// </summary>
    private void AppConfigurationService_PropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == "LastUpdate"
            && this.Preset is not null
            && _appConfigurationService.CaptionConfigs.TryGetValue(this.Preset.Id, out var presetConfig))
        {
            this.Preset = presetConfig.Preset!;
        }
        else if (e.PropertyName == nameof(IAppConfigurationService.HotkeyConfigs))
        {
            // Each enabled flag is cleared before its gesture is replaced, so a new gesture is
            // never paired with the old configuration's enabled state; the flag is then
            // recomputed.
            this.IsEnabledReloadGesture = false;

            this.ReloadGesture = this.GetGlobalHotkey(HotkeyCommand.Reload);
            this.IsEnabledReloadGesture = this.IsGlobalHotkey(HotkeyCommand.Reload);

            this.IsEnabledIgnoreRepeatGesture = false;

            this.IgnoreRepeatGesture = this.GetGlobalHotkey(HotkeyCommand.IgnoreRepeat);
            this.IsEnabledIgnoreRepeatGesture = this.IsGlobalHotkey(HotkeyCommand.IgnoreRepeat);

            this.IsEnabledHideGesture = false;

            this.HideGesture = this.GetGlobalHotkey(HotkeyCommand.HideCaption);
            this.IsEnabledHideGesture = this.IsGlobalHotkey(HotkeyCommand.HideCaption);
        }
    }

    private void TextRecognizer_PropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(TextRecognizer.RecognizedText))
        {        
            // The first result after a capture setup is applied at once, without debouncing, and
            // clears the flag.
            if (_isFirstCapture)
            {
                this.OriginalText = ((TextRecognizer)sender!).RecognizedText!;
                _isFirstCapture = false;
                return;
            }

            // 同じ文字列を翻訳しないように処理を切り替える
            switch (ScreenshotMode)
            {
                // Repeat mode debounces: the first result subscribes and starts the one-shot
                // timer, later results restart it. For example, results at 0 s and 0.6 s make it
                // fire at 1.6 s with the text from 0.6 s.
                case ScreenshotMode.Repeat:
                    lock (_timerLock)
                    {
                        if (!_chatteringTimer.Enabled)
                        {
                            _chatteringTimer.Elapsed += ChatteringTimer_Elapsed;
                            _chatteringTimer.AutoReset = false;
                            _chatteringTimer.Start();
                        }
                        else
                        {
                            _chatteringTimer.Stop();
                            _chatteringTimer.Start();
                        }
                    }
                    break;
                // One-shot and Overlap captures are not repeated, so their result is applied
                // immediately.
                case ScreenshotMode.OneShot:
                case ScreenshotMode.Overlap:
                    this.OriginalText = ((TextRecognizer)sender!).RecognizedText!;
                    break;
                default:
                    // Any other screenshot mode value is rejected.
                    throw new NotSupportedException();
            }
        }
    }

    /// <summary>
    /// The translated text is not returned here; it arrives through
    /// TranslatorClient_PropertyChanged. Only the listed network, URI, cancellation and
    /// unsupported-operation exceptions become an app notification for the current preset.
    /// </summary>
    private async Task OnOriginalTextChanged(string value)
    {
        try
        {
            await _translatorClient!.TranslateAsync(value);
        }
        catch (Exception ex)
            when (ex is HttpRequestException
                    or HttpResponseException
                    or UriFormatException
                    or TaskCanceledException
                    or NotSupportedException)
        {
            var notification = _appNotificationService.CreateAppNotification(this.Preset, ex);
            _appNotificationService.ShowAppNotification(notification);
            return;
        }
    }

    private void TranslatorClient_PropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(CloudTranslatorClient.TranslatedText))
        {
            this.TranslatedText = ((CloudTranslatorClient)sender!).TranslatedText!;
        }
    }

    /// <summary>
    /// An empty translation clears the display without adding a backlog entry; otherwise the pair
    /// is queued together with the current OriginalText and shown at the current backlog index.
    /// </summary>
    private void OnTranslatedTextChanged(string value)
    {
        if (string.IsNullOrEmpty(value))
        {
            this.DisplayText = string.Empty;
            return;
        }
        _backlogQueue.Enqueue(this.OriginalText!, this.TranslatedText!);
        this.DisplayText = this.GetDisplayText(this.ShouldDisplayTranslated, _backlogIndex);
    }

    /// <summary>
    /// Returns empty while the backlog is empty. In backlog mode a header is prepended unless raw
    /// text is requested, e.g. index 2 gives "[Backlog No.2]\n" followed by the entry; == binds
    /// tighter than &amp;, so the test is backlog mode and not raw.
    /// </summary>
    private string GetDisplayText(bool IsTranslatedText, int index, bool IsRawText = false)
    {
        if (_backlogQueue.Count <= 0)
        {
            return string.Empty;
        }

        var format = this.IsBacklogMode(index) & IsRawText == false
                        ? $"[Backlog No.{index}]\n"
                        : string.Empty;

        var text = IsTranslatedText
                        ? _backlogQueue.TranslatedBacklogAt(index)
                        : _backlogQueue.OriginalBacklogAt(index);
        return format + text!;
    }

    /// <summary>
    /// An open menu pauses repeat reloads through CanRepeatReload.
    /// </summary>
    [RelayCommand]
    private void OnMenuOpened()
    {
        _isMenuOpen = true;
    }

    [RelayCommand]
    private void OnMenuClosed()
    {
        _isMenuOpen = false;
    }

    /// <summary>
    /// Returns false when the area setting service reports no selected area, leaving the previous
    /// areas unchanged; otherwise the border width follows the new capture width.
    /// </summary>
    private bool SetupCaptureArea()
    {            
        var result = _areaSettingService.SetupArea();
        if (result)
        {
            this.CaptureScreenArea = _areaSettingService.ScreenArea;
            this.CaptureArea = _areaSettingService.Area;
            this.BorderWidth = this.CaptureArea.Width;
        }
        return result;
    }

    /// <summary>
    /// Selecting a new area restarts the first-capture path, so the next result bypasses the
    /// debounce.
    /// </summary>
    [RelayCommand]
    private void Capture()
    {
        if (this.SetupCaptureArea())
        {
            _textRecognizer?.RecognizedText =  string.Empty;
            _isFirstCapture = true;
            this.CaptionReloadAsync();
        }
    }

    /// <summary>
    /// If no area is selected the window closes. Otherwise the anchor is placed AreaMargin above
    /// the capture area's top-left, e.g. capture at (100, 300) gives (100, 290), then the caption's
    /// real size is applied.
    /// </summary>
    [RelayCommand]
    private void OnCaptionLoaded(FrameworkElement element)
    {
        if (this.SetupCaptureArea())
        {
            _isFirstCapture = true;
            this.CaptionReloadAsync();
        }
        else
        {
            this.Close();
            return;
        }

        _anchoredRegion.AnchoredArea = new Rect(0, 0, 1.0, 1.0);
        _anchoredRegion.AnchorPoint = new Point(this.CaptureArea.X,
                                                this.CaptureArea.Y - _anchoredRegion.AreaMargin);
        _anchoredRegion.AnchoredArea = new Rect(this.CaptionLeft,
                                                this.CaptionTop,
                                                element.ActualWidth,
                                                element.ActualHeight);

        // In Overlap mode the caption is placed directly on the capture area instead.
        if (this.ScreenshotMode == ScreenshotMode.Overlap)
        {
            (this.CaptionLeft, this.CaptionTop) = (this.CaptureArea.Left, this.CaptureArea.Top);
            _anchoredRegion.AnchorPoint = this.CaptureArea.Location;
        }        
    }

    [RelayCommand]
    private void OnGridSizeChanged(RoutedEventArgs args)
    {
        this.BorderWidth = ((SizeChangedEventArgs)args).NewSize.Width;
    }

    [RelayCommand]
    private void OnCaptionClick()
    {
        // Recorded at mouse press so OnCaptionMoved can tell whether the caption was dragged.
        _moveBeginPoint = new(this.CaptionLeft, this.CaptionTop);
    }

    [RelayCommand]
    private void OnCaptionMoved()
    {
        // The anchor point changes only after a real drag; a plain click leaves the placement as
        // it was.
        if (_moveBeginPoint.X != this.CaptionLeft
            || _moveBeginPoint.Y != this.CaptionTop)
        {
            _anchoredRegion.AnchorPoint = new Point(this.CaptionLeft, this.CaptionTop);
        }
    }

    [RelayCommand]
    private void OnMiddleClick()
    {
        this.ShouldDisplayTranslated = !this.ShouldDisplayTranslated;
        this.DisplayText = GetDisplayText(this.ShouldDisplayTranslated, _backlogIndex);
    }

    /// <summary>
    /// Moves at most one step per call whatever the delta size: positive steps to older entries up
    /// to Count - 1, negative steps back toward the live entry 0. With 3 entries and index 2, a
    /// further positive delta keeps 2.
    /// </summary>
    private void UpdateBacklogIndex(double directon)
    {
        if (directon > 0 && _backlogIndex < _backlogQueue.Count - 1)
        {
            _backlogIndex++;
        }

        if (directon < 0 && this.IsBacklogMode(_backlogIndex))
        {
            _backlogIndex--;
        }
    }

    [RelayCommand]
    private void OnMouseWheel(MouseWheelEventArgs e)
    {
        this.UpdateBacklogIndex(e.Delta);
        this.DisplayText = this.GetDisplayText(this.ShouldDisplayTranslated, _backlogIndex);
    }

    [RelayCommand]
    private void OnCaptionSizeChanged(RoutedEventArgs args)
    {
        var e = (SizeChangedEventArgs)args;

        // Keeps the anchored area's size in step with the caption's rendered size.
        _anchoredRegion.AnchoredArea = new Rect(this.CaptionLeft,
                                                this.CaptionTop,
                                                e.NewSize.Width,
                                                e.NewSize.Height);
    }

    [RelayCommand]
    private void SetScreenshotMode(ScreenshotMode value)
    {
        // The timer is stopped first so leaving Repeat mode ends reloading; only Repeat mode
        // restarts it, with AutoReset on.
        _reloadTimer.Stop();
        this.ScreenshotMode = value;
        if (this.ScreenshotMode == ScreenshotMode.Repeat)
        {
            _reloadTimer.AutoReset = true;
            _reloadTimer.Start();
        }
    }

    /// <summary>
    /// Called by the generated setter only when the mode actually changes. Overlap turns off auto
    /// anchoring and moves the caption onto the capture area.
    /// </summary>
    partial void OnScreenshotModeChanged(ScreenshotMode value)
    {
        if (this.ScreenshotMode == ScreenshotMode.Overlap)
        {
            _anchoredRegion.AnchorStyle = AnchorStyles.None;
            (this.CaptionLeft, this.CaptionTop) = (this.CaptureArea.X, this.CaptureArea.Y);
            _anchoredRegion.AnchorPoint = this.CaptureArea.Location;
        }
        else
        {
            _anchoredRegion.AnchorStyle = AnchorStyles.Auto;
            var anchoredArea = _anchoredRegion.AnchoredArea;
            // Outside Overlap, a caption still covering the capture area is re-anchored above it,
            // using the same steps as OnCaptionLoaded, and then given back its previous rectangle.
            if (anchoredArea.IntersectsWith(this.CaptureArea))
            {
                _anchoredRegion.AnchoredArea = new Rect(0, 0, 1.0, 1.0);
                _anchoredRegion.AnchorPoint = new Point(this.CaptureArea.X,
                                                        this.CaptureArea.Y - _anchoredRegion.AreaMargin);
                _anchoredRegion.AnchoredArea = anchoredArea;
            }
        }
    }

    [RelayCommand]
    private async Task CaptionReloadAsync()
    {
        // Backlog mode freezes the display, so no capture happens while an older entry is shown.
        if (this.IsBacklogMode(_backlogIndex))
        {
            return;
        }

        if (this.ShouldCaptureInOvelapMode)
        {
            // Collapsing and waiting 25 ms keeps the overlapping caption out of the screenshot.
            this.IsCaptionCollapsed = true;
            await Task.Delay(25);
        }

        _imageProcessor.CaptureAndSet(this.CaptureScreenArea);
        _imageProcessor.FreezeBeforeImage();

        if (_canImageProcess)
        {
            _imageProcessor.Process();
            _imageProcessor.FreezeAfterImage();
        }

        // The assignment below starts recognition through OnCapturedImageChanged; a null source
        // leaves the previous image in place.
        var source = _canImageProcess
                        ? _imageProcessor.AfterImage
                        : _imageProcessor.BeforeImage;
        if (source is not null)
        {
            this.CapturedImage = source;
        }

        // Runs after every capture, so it also shows a caption hidden with the hide hotkey.
        this.IsCaptionCollapsed = false;
    }

    /// <summary>
    /// Runs as async void on every new image; the SoftwareBitmap is disposed once recognition
    /// finishes, and a missing recognizer skips recognition.
    /// </summary>
    async partial void OnCapturedImageChanged(BitmapSource? value)
    {
        if (value is null)
        {
            return;
        }

        using var softwareBitmap = await value.ToSoftwareBitmapAsync();
        if (_textRecognizer is not null)
        {
            await _textRecognizer.RecognizeAsync(softwareBitmap, this.Preset!.CaptionSettings!.Mode, this.Preset.CaptionSettings.Option);
        }
    }

    /// <summary>
    /// Returns to the live view with everything blank; entries already in the backlog queue stay.
    /// </summary>
    [RelayCommand]
    private void CaptionClear()
    {
        _textRecognizer?.RecognizedText = string.Empty;
        this.OriginalText = string.Empty;
        _translatorClient?.TranslatedText = string.Empty;
        this.TranslatedText = string.Empty;
        this.DisplayText = string.Empty;
        _backlogIndex = 0;
    }

    /// <summary>
    /// Only a dialog result of true is applied. The caption then switches to the last edited
    /// preset, and assigning it rebuilds the pipeline through OnPresetChanged.
    /// </summary>
    [RelayCommand]
    private void Settings()
    {            
        var result = _appConfigurationService.OpenInDialog(this.Preset?.Id, false);
        if (result == true)
        {
            var lastEditedPresetId = _appConfigurationService.LastEditedPresetID;
            if (this.Preset?.Id != lastEditedPresetId)
            {
                // キャプションウィンドウを編集時用のプリセットに切り替える
                _textRecognizer?.RecognizedText = string.Empty;
                this.CaptionReloadAsync();
            }
            this.Preset = _appConfigurationService.CaptionConfigs[lastEditedPresetId].Preset;
        }
    }

    /// <summary>
    /// Each hotkey command is disabled once closing has begun, or while its gesture is not globally
    /// enabled.
    /// </summary>
    private bool CanExecuteReloadHK() => this.IsEnabledReloadGesture && !_isOnClose;

    [RelayCommand(CanExecute = "CanExecuteReloadHK")]
    private async Task HKReloadAsync()
    {
        await this.CaptionReloadAsync();
    }

    private bool CanExecuteIgnoreRepeatHK() => this.IsEnabledIgnoreRepeatGesture && !_isOnClose;

    [RelayCommand(CanExecute = "CanExecuteIgnoreRepeatHK")]
    private void HKIgnoreRepeat()
    {
        _shouldIgnoreRepeat = !_shouldIgnoreRepeat;
    }

    private bool CanExecuteHideCaptionHK() => this.IsEnabledHideGesture && !_isOnClose;

    [RelayCommand(CanExecute = "CanExecuteHideCaptionHK")]
    private void HKHideCaption()
    {
        this.IsCaptionCollapsed = !this.IsCaptionCollapsed;
    }

    /// <summary>
    /// A non-empty string is copied as text and a bitmap as an image; an empty string or anything
    /// else clears the clipboard. A COMException from clipboard access is ignored.
    /// </summary>
    private void SetClipboard(object data)
    {
        try
        {
            switch (data)
            {
                case string str when str.Length > 0:
                    Clipboard.SetText(str);
                    break;
                case BitmapSource bmp:
                    Clipboard.SetImage(bmp);
                    break;
                default:
                    Clipboard.Clear();
                    break;
            }
        }
        catch (COMException)
        {
        }
    }

    [RelayCommand]
    private void OriginalTextCopy()
    {
        // Raw text is requested so the backlog header is not copied.
        this.SetClipboard(this.GetDisplayText(false, _backlogIndex, true));
    }

    [RelayCommand]
    private void TranslatedTextCopy()
    {
        this.SetClipboard(this.GetDisplayText(true, _backlogIndex, true));
    }

    [RelayCommand]
    private void ImageCopy()
    {
        this.SetClipboard(this.CapturedImage!);
    }
        
    /// <summary>
    /// True copies the language currently displayed, false copies the other one.
    /// </summary>
    [RelayCommand]
    private void TextCopy(bool IsDisplayText)
    {
        var result = IsDisplayText == true
                        ? this.ShouldDisplayTranslated
                        : !this.ShouldDisplayTranslated;
        this.SetClipboard(this.GetDisplayText(result, _backlogIndex, true));
    }

    [RelayCommand]
    private void Close()
    {
        this.CloseWindow!();
    }

    /// <summary>
    /// The closing flag is set first so hotkey commands stop executing; the debounce timer is torn
    /// down under the lock because its Elapsed handler may be running. Handlers are then removed
    /// and the recognizer and translator released.
    /// </summary>
    [RelayCommand]
    private void OnClosing()
    {
        _isOnClose = true;

        _reloadTimer.Stop();
        _reloadTimer.Elapsed -= ReloadTimer_Elapsed;
        _reloadTimer.Dispose();
        _reloadTimer = null!;

        lock (_timerLock)
        {
            _chatteringTimer.Stop();
            _chatteringTimer.Elapsed -= ChatteringTimer_Elapsed;
            _chatteringTimer.Dispose();
            _chatteringTimer = null!;
        }

        _anchoredRegion.PropertyChanged -= AnchoredRegion_AnchoredAreaChanged;
        _appConfigurationService.PropertyChanged -= AppConfigurationService_PropertyChanged;

        this.CleanupTextRecognizer();
        this.CleanupTranslatorClient();
    }

    /// <summary>
    /// A null preset is ignored. Otherwise reloading stops, the translator configuration and image
    /// filter are taken from the preset's configuration, and the recognizer, translator and
    /// screenshot mode are rebuilt in that order; the last step restarts the timer only in Repeat
    /// mode.
    /// </summary>
    partial void OnPresetChanged(CaptionPreset? value)
    {
        if (value is null)
        {
            return;
        }

        _reloadTimer.Stop();
        _config = _appConfigurationService.CaptionConfigs.ContainsKey(value.Id) 
                    ? _appConfigurationService.CaptionConfigs[value.Id].HttpPost 
                    : null;

        // Filtering is enabled only for the Basic filter type with an ImgParam present; any other
        // case shows raw captures.
        if (this.Preset!.CaptureSettings!.FilterType == ImageFilterType.Basic)
        {
            var imgParam = _appConfigurationService.CaptionConfigs.ContainsKey(value.Id) 
                            ? _appConfigurationService.CaptionConfigs[value.Id].ImgParam 
                            : null;

            _canImageProcess = imgParam is not null;
            if (_canImageProcess)
            {
                _imageProcessor.SetupFilter(imgParam!);
            }
        }
        else
        {
            _canImageProcess = false;
        }

        this.ReplaceTextRecognizer(value.TranslatorSettings!.GetSourceLanguage());
        this.ReplaceTranslatorClinet(value.TranslatorSettings);
        this.SetScreenshotMode(value.CaptureSettings!.Mode);
    }
}
