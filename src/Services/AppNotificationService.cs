/*
 * Builds Windows toast notifications for the app and reacts when the user clicks one. Startup
 * subscribes to toast activation, and Shutdown unsubscribes and clears the app's toast history, so
 * they pair around the app's lifetime. Error toasts made from a preset and an exception carry
 * arguments. On activation these arguments are parsed back and either shown in a message box or
 * used to open the settings dialog.
 */
using CapCap.Contracts.Services;
using CapCap.Enums;
using CapCap.Helpers;
using CapCap.Models;
using Microsoft.Toolkit.Uwp.Notifications;
using System.Collections.Generic;
using System.Windows;
using Windows.UI.Notifications;

namespace CapCap.Services;

public class AppNotificationService : IAppNotificationService
{
    private readonly IAppConfigurationService _appConfigurationService;

    public AppNotificationService(IAppConfigurationService appConfigurationService) { _appConfigurationService = appConfigurationService; }

    public void Startup()
    {
        ToastNotificationManagerCompat.OnActivated += ToastNotificationManagerCompat_OnActivated;
    }

    public void Shutdown()
    {
        ToastNotificationManagerCompat.OnActivated -= ToastNotificationManagerCompat_OnActivated;
        ToastNotificationManagerCompat.History.Clear();
    }

    private void ToastNotificationManagerCompat_OnActivated(ToastNotificationActivatedEventArgsCompat toastArgs)
    {
        // Arguments are keyed by NotificationArgumentName names, matching those added in
        // CreateAppNotification(preset, exception). A toast built from plain texts carries none,
        // so activating it does nothing here.
        ToastArguments args = ToastArguments.Parse(toastArgs.Argument);
        Application.Current.Dispatcher.Invoke(() =>
        {
#pragma warning disable CS8600 // null 参照リテラルまたは null である可能性のある値を null 非許容型に変換しています。
            if (args.TryGetValue(nameof(NotificationArgumentName.MessageBody), out string body))
            {
                // A missing caption falls back to an empty title; the message box is still shown.
                string caption = args.TryGetValue(nameof(NotificationArgumentName.MessageCaption), out string c) ? c : string.Empty;
#pragma warning restore CS8600 // null 参照リテラルまたは null である可能性のある値を null 非許容型に変換しています。
                _ = Task.Run(() =>
                {
                    _ = MessageBox.Show(body, caption, MessageBoxButton.OK, MessageBoxImage.Information);
                });
            }
            // RequestOpenSettings is added as a key without a value, so its presence alone opens
            // the settings dialog.
            if (args.Contains(nameof(NotificationArgumentName.RequestOpenSettings)))
            {
                _ = _appConfigurationService.OpenInDialog(null, true);
            }
        });
    }

    public ToastNotification CreateAppNotification(IList<string> texts)
    {
        ToastContentBuilder contentBuilder = new();
        // Each string becomes its own text line, in list order; an empty list gives a toast with
        // no text.
        foreach (string text in texts)
        {
            _ = contentBuilder.AddText(text);
        }
        return new ToastNotification(contentBuilder.Content.GetXml());
    }

    public ToastNotification CreateAppNotification(CaptionPreset preset, Exception exception)
    {
        ToastContentBuilder contentBuilder = new ToastContentBuilder()
            .AddText($"{exception.GetType().Name}: Preset[{preset.Id}, {preset.Name}]")
            .AddText(exception.Message);

        // Only HttpResponseException carries a response body. It is attached so that clicking the
        // toast shows it in a message box captioned "Response".
        if (exception is HttpResponseException hre)
        {
            _ = contentBuilder.AddArgument(nameof(NotificationArgumentName.MessageBody), hre.Response)
                .AddArgument(nameof(NotificationArgumentName.MessageCaption), "Response");
        }
        // These exception types get the Reminder scenario, a button and the RequestOpenSettings
        // argument; any other exception yields a plain two-line toast. Example: a
        // UriFormatException from preset 3 named "A" gives the title "UriFormatException:
        // Preset[3, A]" plus the settings button.
        if (exception is HttpResponseException
            || exception is UriFormatException
            || exception is HttpRequestException
            || exception is NotSupportedException)
        {
            _ = contentBuilder.SetToastScenario(ToastScenario.Reminder)
                .AddArgument(nameof(NotificationArgumentName.RequestOpenSettings))
                .AddButton(new ToastButton().SetContent("Open settings dialog."));
        }
        return new ToastNotification(contentBuilder.Content.GetXml());
    }

    public void ShowAppNotification(ToastNotification notification) { ToastNotificationManagerCompat.CreateToastNotifier().Show(notification); }
}
