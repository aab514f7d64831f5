/*
 * Builds toast notifications, from text lines or from a preset with an exception, and shows them;
 * it has separate Startup and Shutdown calls.
 */
using CapCap.Models;

using Windows.UI.Notifications;

namespace CapCap.Contracts.Services;

public interface IAppNotificationService
{
    void Startup();

    void Shutdown();

    ToastNotification CreateAppNotification(IList<string> texts);

    ToastNotification CreateAppNotification(CaptionPreset preset, Exception exception);

    void ShowAppNotification(ToastNotification notification);
}
