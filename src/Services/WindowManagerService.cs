/*
 * Opens pages either in their own MetroWindow or in the shell dialog, and finds open windows by
 * the type name of their data context. Keys are full view-model type names, as in the page
 * service. A new window's frame forwards the navigation parameter to the view model's
 * OnNavigatedTo, and that subscription is removed when the window closes.
 */
using MahApps.Metro.Controls;
using CapCap.Contracts.Services;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using CapCap.Contracts.ViewModels;
using CapCap.Contracts.Views;

namespace CapCap.Services;

public class WindowManagerService : IWindowManagerService
{
    private readonly IServiceProvider _serviceProvider;
    private readonly IPageService _pageService;
    public Window MainWindow => Application.Current.MainWindow;

    public WindowManagerService(IServiceProvider serviceProvider, IPageService pageService)
    {
        _serviceProvider = serviceProvider;
        _pageService = pageService;
    }

    public void OpenInNewWindow(string key, object? parameter = null)
    {
        Window? window = GetWindow(key);
        // A window whose data context matches the key is only activated, so each key has at most
        // one window, and the parameter is ignored in that case.
        if (window is not null)
        {
            window.Activate();
            return;
        }

        window = new MetroWindow()
        {
            Title = "CapCap",
            Style = Application.Current.FindResource("CustomMetroWindow") as Style,
        };
        Frame frame = new() { Focusable = false, NavigationUIVisibility = NavigationUIVisibility.Hidden };
        window.Content = frame;
        Page page = _pageService.GetPage(key)!;
        window.Closed += OnWindowClosed;
        window.Show();
        // Navigated is subscribed before navigating, so the first navigation hands the parameter
        // to the view model as ExtraData.
        frame.Navigated += OnNavigated;
        frame.Navigate(page, parameter);
    }

    public bool? OpenInDialog(string? key, object? parameter = null)
    {
        IShellDialogWindow? shellDialogWindow = _serviceProvider.GetService(typeof(IShellDialogWindow)) as IShellDialogWindow;
        Frame frame = shellDialogWindow!.GetDialogFrame();
        // A navigation service is resolved from the provider on each call and bound to the
        // dialog's frame before navigating; ShowDialog then blocks until the dialog closes.
        INavigationService? navigationService = _serviceProvider.GetService(typeof(INavigationService)) as INavigationService;
        navigationService!.Initialize(frame);
        navigationService.NavigateTo(key!, parameter);
        return shellDialogWindow.ShowDialog();
    }

    public Window? GetWindow(string key)
    {
        foreach (Window window in Application.Current.Windows)
        {
            // Matching uses the data context's full type name; windows without a data context
            // never match.
            if (window.GetDataContext()?.GetType().FullName == key)
            {
                return window;
            }
        }
        return null;
    }

    private void OnNavigated(object sender, NavigationEventArgs e)
    {
        if (sender is Frame frame)
        {
            // Only view models that implement INavigationAware receive the parameter.
            if (frame.GetDataContext() is INavigationAware vm)
            {
                vm.OnNavigatedTo(e.ExtraData);
            }
        }
    }

    private void OnWindowClosed(object? sender, EventArgs e)
    {
        if (sender is Window window)
        {
            // Both handlers are removed, so a closed window is not kept referenced through this
            // service's events.
            if (window.Content is Frame frame)
            {
                frame.Navigated -= OnNavigated;
            }
            window.Closed -= OnWindowClosed;
        }
    }
}
