/*
 * Runs as a hosted service that starts and stops the app's background pieces. StartAsync lets the
 * first activation handler that accepts the launch run, then starts notifications and the
 * clipboard service and subscribes to hotkey conflicts. StopAsync undoes this work in reverse
 * order. A conflicting hotkey is reported as a toast, which is skipped when one for the same
 * hotkey name is still in the notification history.
 */
using CapCap.Contracts.Activation;
using CapCap.Contracts.Services;

using Microsoft.Extensions.Hosting;
using Microsoft.Toolkit.Uwp.Notifications;

using NHotkey;
using NHotkey.Wpf;

namespace CapCap.Services;

public class ApplicationHostService : IHostedService
{
    private readonly IServiceProvider _serviceProvider; // use to get services
    private readonly INavigationService _navigationService;
    private readonly IEnumerable<IActivationHandler> _activationHandlers;
    private readonly IAppNotificationService _appNotificationService;
    private readonly IClipboardService _clipboardService;

    /// <summary>
    /// Set at the end of StartAsync; startup work is skipped when it is already true, so a repeated
    /// start does not subscribe the handler twice.
    /// </summary>
    private bool _isInitialized;

    public ApplicationHostService(
        IServiceProvider serviceProvider,
        IEnumerable<IActivationHandler> activationHandlers,
        INavigationService navigationService,
        IAppNotificationService appNotificationService)
    {
        _serviceProvider = serviceProvider;
        _activationHandlers = activationHandlers;
        _navigationService = navigationService;
        _appNotificationService = appNotificationService;

        _clipboardService = (IClipboardService)_serviceProvider.GetService(typeof(IClipboardService))!;
    }

    public async Task StartAsync(CancellationToken cancellationToken)
    {
        await InitializeAsync();
        await HandleActivationAsync();
        await StartupAsync();

        _isInitialized = true;
    }

    private async Task InitializeAsync()
    {
        if (!_isInitialized)
        {
            await Task.CompletedTask;
        }
    }

    private async Task StartupAsync()
    {
        if (!_isInitialized)
        {
            _appNotificationService.Startup();
            await _clipboardService.StartupAsync();

            HotkeyManager.HotkeyAlreadyRegistered += HotkeyManager_HotkeyAlreadyRegistered;
            await Task.CompletedTask;
        }
    }

    private void HotkeyManager_HotkeyAlreadyRegistered(object? sender, HotkeyAlreadyRegisteredEventArgs e)
    {
        // A toast is matched by Tag, the hotkey name, and Group, the exception type name; both are
        // set below when the toast is created, so a conflict already in the history is not shown
        // again.
        var isAlsoRegistered = false;
        var toasts = ToastNotificationManagerCompat.History.GetHistory();
        foreach(var t in toasts)
        {
            if (t.Tag == e.Name && t.Group  == typeof(HotkeyAlreadyRegisteredException).Name)
            {
                isAlsoRegistered = true;
            }
        }

        if (!isAlsoRegistered)
        {
            var notification = _appNotificationService.CreateAppNotification(new List<string> { typeof(HotkeyAlreadyRegisteredException).Name, "Already Registered: " + e.Name });
            notification.Group = typeof(HotkeyAlreadyRegisteredException).Name;
            notification.Tag = e.Name;

            _appNotificationService.ShowAppNotification(notification);
        }
    }

    public async Task StopAsync(CancellationToken cancellationToken)
    {
        // Undoes StartupAsync in reverse order: the handler added there is removed before the
        // clipboard and notification services stop.
        HotkeyManager.HotkeyAlreadyRegistered -= HotkeyManager_HotkeyAlreadyRegistered;

        await _clipboardService.StopAsync();
        _appNotificationService.Shutdown();

        await Task.CompletedTask;
    }

    private async Task HandleActivationAsync()
    {
        // Only the first handler whose CanHandle returns true runs; with none, activation does
        // nothing.
        var activationHandler = _activationHandlers.FirstOrDefault(h => h.CanHandle());
        if(activationHandler is not null)
        {
            await activationHandler.HandleAsync();
        }

        await Task.CompletedTask;
    }
}
