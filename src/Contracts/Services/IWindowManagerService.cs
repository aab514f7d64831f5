/*
 * Opens windows by key, either as a new window or as a modal dialog, and looks one up by key.
 */
using System.Windows;

namespace CapCap.Contracts.Services;

public interface IWindowManagerService
{
    void OpenInNewWindow(string key, object? parameter = null);

    bool? OpenInDialog(string? key, object? parameter = null);

    Window? GetWindow(string key);
}
