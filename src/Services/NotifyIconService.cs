/*
 * Puts the app's icon in the notification area with a menu for settings, keybindings, help and
 * exit. A left click or the global NewCaption hotkey opens a caption window. Two configuration
 * property changes are watched: one toggles the settings menus, the other re-registers the hotkey.
 * The owner supplies Exit, and Dispose releases the menus, the icon, the hotkey and the
 * subscriptions.
 */
using CapCap.Contracts.Services;
using CapCap.Enums;
using CapCap.Models;
using CapCap.Properties;
using Microsoft.Web.WebView2.Core;
using NHotkey;
using NHotkey.Wpf;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Forms;

namespace CapCap.Services;

public class NotifyIconService : INotifyIconService, IDisposable
{
    private readonly IServiceProvider _serviceProvider;
    private readonly IAppConfigurationService _appConfigurationService;
    private ToolStripMenuItem? _settingsMenu;
    private ToolStripMenuItem? _keybindingsMenuItem;
    private ToolStripMenuItem? _helpMenu;
    private NotifyIcon? _notifyIcon;
    /// <summary>
    /// A 0/1 gate used with Interlocked: 1 means a caption window is being opened, so overlapping
    /// clicks or hotkey presses do not open windows at the same time.
    /// </summary>
    private int _running = 0;

    public Action? Exit { get; set; }

    public NotifyIconService(IServiceProvider serviceProvider, IAppConfigurationService appConfigurationService)
    {
        _serviceProvider = serviceProvider;
        _appConfigurationService = appConfigurationService;
        // Both handlers are detached again in Dispose. The ! only silences nullability warnings
        // for the sender parameter.
        _appConfigurationService.PropertyChanged += CanExecuteSettings_PropertyChanged!;
        _appConfigurationService.PropertyChanged += HotkeyConfigs_PropertyChanged!;


        IAppLocalizationService localizer = (IAppLocalizationService)_serviceProvider.GetService(typeof(IAppLocalizationService))!;

        _settingsMenu = new ToolStripMenuItem(localizer["Settings"], null, Settings_Click);
        _keybindingsMenuItem = new ToolStripMenuItem(localizer["Keybindings"], null, Keybindings_Click);
        // Querying the runtime version throws WebView2RuntimeNotFoundException when no WebView2
        // runtime is installed. Help then opens Manual.html through the shell instead of the
        // in-app help window.
        try
        {
            _ = CoreWebView2Environment.GetAvailableBrowserVersionString();
            _helpMenu = new ToolStripMenuItem(localizer["Help"], null, Help_Click_WebView2);
        }
        catch (WebView2RuntimeNotFoundException)
        {
            _helpMenu = new ToolStripMenuItem(localizer["Help"], null, Help_Click_Html);
        }


        ContextMenuStrip systemMenu = new();
        _ = systemMenu.Items.Add(_settingsMenu);
        _ = systemMenu.Items.Add(_keybindingsMenuItem);
        _ = systemMenu.Items.Add(_helpMenu);
        // The Exit item calls whatever Exit holds at click time, so it does nothing while Exit is
        // null.
        _ = systemMenu.Items.Add(localizer["Exit"], null, (o, e) => Exit?.Invoke());

        _notifyIcon = new NotifyIcon()
        {
            Icon = Resources.cap,
            Visible = true,
            ContextMenuStrip = systemMenu
        };

        _notifyIcon.Click += NotifyIcon_Click;
        SetupNewCaptionHotkey();
    }

    private void NotifyIcon_Click(object? sender, EventArgs e)
    {
        // Event arguments that are not mouse arguments, such as those from the hotkey routed into
        // this handler, count as a left click.
        if ((e is MouseEventArgs ea ? ea.Button : MouseButtons.Left) == MouseButtons.Left)
        {
            // Only the caller that swaps 0 to 1 goes on; the others return at once. The finally
            // resets the gate even when the provider gives no window or Show throws. Because Show
            // is not modal, the gate covers only creating and showing the window.
            if (Interlocked.CompareExchange(ref _running, 1, 0) is 0)
            {
                try
                {
                    if (_serviceProvider.GetService(typeof(CapCap.Views.CaptionWindow)) is not System.Windows.Window window) { return; }
                    window.Show();
                }
                finally
                {
                    _ = Interlocked.Exchange(ref _running, 0);
                }
            }
        }
    }

    private void CanExecuteSettings_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName is nameof(IAppConfigurationService.CanExecuteSettings))
        {
            if (sender is IAppConfigurationService appConfigurationService)
            {
#pragma warning disable CS8602
                // Settings and Keybindings are enabled together from CanExecuteSettings; Help and
                // Exit stay enabled.
                _settingsMenu!.Enabled = _keybindingsMenuItem!.Enabled = appConfigurationService.CanExecuteSettings;
#pragma warning restore CS8602
            }
        }
    }

    private void HotkeyConfigs_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName is nameof(IAppConfigurationService.HotkeyConfigs))
        {
            SetupNewCaptionHotkey();
        }
    }

    private void SetupNewCaptionHotkey()
    {
        string newCaptionKey = HotkeyCommand.NewCaption.ToString();
        HotkeyConfig newCaptionCfg = _appConfigurationService.HotkeyConfigs[newCaptionKey];
        // The hotkey is registered only when both flags are set. Otherwise any registration under
        // the command name is removed, so clearing either flag unregisters it once HotkeyConfigs
        // changes.
        if (newCaptionCfg.IsEnabled && newCaptionCfg.IsGlobalEnabled)
        {
            // The command name is the key, so repeated calls replace the gesture rather than
            // adding a second hotkey.
            HotkeyManager.Current.AddOrReplace(newCaptionKey, newCaptionCfg.Gesture, NotifyIcon_Click);
        }
        else
        {
            _ = HotkeyManager.Current.Remove(newCaptionKey);
        }
    }

    private void Settings_Click(object? sender, EventArgs e)
    {
        _ = _appConfigurationService.OpenInDialog(null, true);
    }

    private void Keybindings_Click(object? sender, EventArgs e)
    {
        _ = _appConfigurationService.OpenInKeyBindings(null);
    }

    private void Help_Click_Html(object? sender, EventArgs e)
    {
        try
        {
            // UseShellExecute opens the file with the system's default handler for .html files.
            using Process process = new()
            {
                StartInfo = { UseShellExecute = true, FileName = "Manual.html" },
            };
            _ = process.Start();
        }
        catch (Exception) { }
    }

    private void Help_Click_WebView2(object? sender, EventArgs e)
    {
        ((CapCap.Views.HelpWindow)_serviceProvider.GetService(typeof(CapCap.Views.HelpWindow))!).Show();
    }

    public void Dispose()
    {
        // Exit is cleared first so that a late menu click cannot call back into the owner during
        // teardown.
        Exit = null;
        _helpMenu!.Dispose();
        _helpMenu = null;
        _keybindingsMenuItem!.Dispose();
        _keybindingsMenuItem = null;
        _settingsMenu!.Dispose();
        _settingsMenu = null;

        _notifyIcon!.Click -= NotifyIcon_Click;
        // The context menu is disposed on its own before the icon.
        _notifyIcon.ContextMenuStrip!.Dispose();
        _notifyIcon.Dispose();
        _notifyIcon = null;

        _appConfigurationService.PropertyChanged -= HotkeyConfigs_PropertyChanged!;
        _appConfigurationService.PropertyChanged -= CanExecuteSettings_PropertyChanged!;
        _ = HotkeyManager.Current.Remove(HotkeyCommand.NewCaption.ToString());
    }
}
