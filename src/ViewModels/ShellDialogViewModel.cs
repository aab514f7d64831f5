/*
 * View model for a dialog shell window. It starts minimized, switches to normal once its content
 * renders, and follows WindowStateMessage broadcasts while active. It re-evaluates the back
 * command after each navigation and hands a result back through SetResult. Loaded subscribes to
 * navigation and Closed unsubscribes and deactivates messaging, so the two must be paired.
 */
using CapCap.Contracts.Services;
using CapCap.Messages;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using WindowState = System.Windows.WindowState;

namespace CapCap.ViewModels;

public partial class ShellDialogViewModel : ObservableRecipient, IRecipient<WindowStateMessage>
{
    private readonly INavigationService _navigationService;

    [ObservableProperty]
    private static double windowTop = double.NaN;

    [ObservableProperty]
    private static double windowLeft = double.NaN;

    [ObservableProperty]
    private WindowState windowState = WindowState.Minimized;

    /// <summary>
    /// The host must assign this before Close or Cancel runs; Close passes true and Cancel passes
    /// false.
    /// </summary>
    public Action<bool?>? SetResult { get; set; }

    public ShellDialogViewModel(INavigationService navigationService)
    {
        _navigationService = navigationService;

        // Activating registers this instance with the messenger, so Receive gets
        // WindowStateMessage until OnClosed deactivates it.
        IsActive = true;
    }

    [RelayCommand]
    private void Loaded()
    {
        _navigationService.Navigated += OnNavigated;
    }

    [RelayCommand]
    private void OnContentRendered()
    {
        WindowState = WindowState.Normal;
    }

    [RelayCommand]
    private void OnClosed()
    {
        IsActive = false;

        _navigationService.Navigated -= OnNavigated;
    }

    private void OnNavigated(object sender, string viewModelName)
    {
        // Re-queries CanGoBack after every navigation so the back command enables or disables to
        // match the history.
        GoBackCommand.NotifyCanExecuteChanged();
    }

    private bool CanGoBack()
        => _navigationService.CanGoBack;

    [RelayCommand(CanExecute = nameof(CanGoBack))]
    private void GoBack()
    {
        _navigationService.GoBack();
    }

    [RelayCommand]
    private void Close()
    {
        SetResult!.Invoke(true);
    }

    [RelayCommand]
    private void Cancel()
    {
        SetResult!.Invoke(false);
    }

    public void Receive(WindowStateMessage message)
    {
        WindowState = message.Value;
    }
}
