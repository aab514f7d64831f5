/*
 * Shows a page inside the shell dialog window's frame and returns the dialog result.
 */
using CapCap.Contracts.Services;
using CapCap.Contracts.Views;
using System.Windows.Controls;

namespace CapCap.Services;

public class DialogManagerService : IDialogManagerService
{
    private readonly IServiceProvider _serviceProvider;
    private readonly INavigationService _navigationService;

    public DialogManagerService(IServiceProvider serviceProvider, INavigationService navigationService)
    {
        _serviceProvider = serviceProvider;
        _navigationService = navigationService;
    }

    public bool? OpenInDialog(string? key, object? parameter = null)
    {
        IShellDialogWindow? shellDialogWindow = _serviceProvider.GetService(typeof(IShellDialogWindow)) as IShellDialogWindow;
        Frame frame = shellDialogWindow!.GetDialogFrame();
        _navigationService.Initialize(frame);
        _navigationService.NavigateTo(key!, parameter);
        // ShowDialog blocks until the dialog closes. The injected navigation service is bound to
        // the dialog's frame only for that span and is unsubscribed afterwards, so it can be
        // initialized again for the next dialog.
        bool? result = shellDialogWindow.ShowDialog();
        _navigationService.UnsubscribeNavigation();
        return result;
    }
}
