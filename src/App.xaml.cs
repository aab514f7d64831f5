/*
 * Builds and runs a generic host that owns the program's services, windows and view models.
 * OnStartup configures the host from the application directory and registers everything through
 * ConfigureServices. It then initializes localization with the application's resources, starts the
 * host, and hands the tray icon service the application's Shutdown as its Exit action. OnExit
 * stops the host and disposes the tray icon service. Services are single shared instances, while
 * views and view models are created on each request.
 */
using System.Windows;

using CapCap.Contracts.Services;
using CapCap.Contracts.Views;
using CapCap.Helpers;
using CapCap.Models;
using CapCap.Services;
using CapCap.ViewModels;
using CapCap.Views;

using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;

namespace CapCap;

public partial class App : Application
{
    private IHost? _host;
    private INotifyIconService? _notifyIconService;

    private async void OnStartup(object sender, StartupEventArgs e)
    {
        // The content root holds appsettings.json, where WritableOptions writes it back, and
        // samples.json, whose sample presets are never written.
        _host = Host.CreateDefaultBuilder(e.Args)
            .UseContentRoot(AppContext.BaseDirectory)
            .ConfigureAppConfiguration(config => config.AddJsonFile("samples.json"))
            .ConfigureServices((context, services) => ConfigureServices(context.Configuration, services))
            .Build();

        // The tray menu reads its texts from the language dictionary.
        _host.Services.GetRequiredService<IAppLocalizationService>().Initialize(Resources);
        // StartAsync starts the hosted services, including the ApplicationHostService registered
        // in ConfigureServices.
        await _host.StartAsync();

        _notifyIconService = _host.Services.GetRequiredService<INotifyIconService>();
        // Exit from the tray calls Application.Shutdown, which ends the run and raises the
        // application's Exit event.
        _notifyIconService.Exit = Shutdown;
    }

    /// <summary>
    /// _host is still null if startup failed before it was assigned, so stopping is skipped; the
    /// tray service is disposed only when its implementation is IDisposable.
    /// </summary>
    private void OnExit(object sender, ExitEventArgs e)
    {
        // The dispatcher stops once this returns, so the host is stopped synchronously.
        _host?.StopAsync().GetAwaiter().GetResult();
        (_notifyIconService as IDisposable)?.Dispose();
    }

    /// <summary>
    /// Called once while the host is built, with the configuration that already includes
    /// samples.json.
    /// </summary>
    private static void ConfigureServices(IConfiguration configuration, IServiceCollection services)
    {
        services.ConfigureWritable<AppConfig>(configuration.GetSection("AppConfig"));
        // ApplicationHostService runs as a hosted service, started and stopped together with the
        // host.
        services.AddHostedService<ApplicationHostService>();

        // Services
        services.AddSingleton<IAppConfigurationService, AppConfigurationService>();
        services.AddSingleton<IAppNotificationService, AppNotificationService>();
        services.AddSingleton<IAppLocalizationService, AppLocalizationService>();
        services.AddSingleton<IClipboardService, ClipboardService>();
        services.AddSingleton<IHttpClinetService, HttpClientService>();
        services.AddSingleton<INotifyIconService, NotifyIconService>();
        services.AddSingleton<IPageService, PageService>();
        services.AddSingleton<INavigationService, NavigationService>();
        services.AddSingleton<IDialogManagerService, DialogManagerService>();
        services.AddSingleton<IWindowManagerService, WindowManagerService>();
        services.AddSingleton<IAreaSettingService, AreaSettingService>();

        // Views and ViewModels, made afresh each time: a closed window cannot be shown again.
        services.AddTransient<IShellDialogWindow, ShellDialogWindow>();
        services.AddTransient<ShellDialogViewModel>();
        services.AddTransient<CaptionWindow>();
        services.AddTransient<CaptionViewModel>();
        services.AddTransient<AreaSettingWindow>();
        services.AddTransient<AreaSettingViewModel>();
        services.AddTransient<HelpWindow>();
        services.AddTransient<PresetSettingsPage>();
        services.AddTransient<PresetSettingsViewModel>();
        services.AddTransient<TranslatorConfigurationPage>();
        services.AddTransient<TranslatorConfigurationViewModel>();
        services.AddTransient<ImageParameterPage>();
        services.AddTransient<ImageParameterViewModel>();
        services.AddTransient<KeyBindingsPage>();
        services.AddTransient<KeyBindingsViewModel>();
    }
}
