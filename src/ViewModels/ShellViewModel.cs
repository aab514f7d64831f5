/*
 * Drives the shell window's back button from the navigation service, re-checking whether going
 * back is possible after every navigation.
 */
using System.Windows.Input;

using CapCap.Contracts.Services;
using CapCap.Helpers;

using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

using MahApps.Metro.Controls;

namespace CapCap.ViewModels;

public class ShellViewModel : ObservableObject
{
    private readonly INavigationService _navigationService;

    private RelayCommand? _goBackCommand;
    private RelayCommand? _loadedCommand;
    private RelayCommand? _unloadedCommand;

    /// <summary>
    /// Commands are created on first access and then reused, so bindings always see the same
    /// instance.
    /// </summary>
    public RelayCommand GoBackCommand => _goBackCommand
        ?? (_goBackCommand = new RelayCommand(OnGoBack, CanGoBack));
    public ICommand LoadedCommand => _loadedCommand
        ?? (_loadedCommand = new RelayCommand(OnLoaded));
    public ICommand UnloadedCommand => _unloadedCommand
        ?? (_unloadedCommand = new RelayCommand(OnUnloaded));

    public ShellViewModel(INavigationService navigationService)
    {
        _navigationService = navigationService;
    }

    private void OnLoaded()
    {
        // The Navigated subscription lives only between the view's Loaded and Unloaded events.
        _navigationService.Navigated += OnNavigated;
    }

    private void OnUnloaded()
    {
        _navigationService.Navigated -= OnNavigated;
    }

    private bool CanGoBack()
            => _navigationService.CanGoBack;

    private void OnGoBack()
        => _navigationService.GoBack();

    /// <summary>
    /// Makes the back command query CanGoBack again, so its enabled state follows the navigation
    /// history.
    /// </summary>
    private void OnNavigated(object? sender, string viewModelName)
        => GoBackCommand.NotifyCanExecuteChanged();
}
