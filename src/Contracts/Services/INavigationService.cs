/*
 * Navigates a frame supplied by Initialize to pages by key and reports each navigation through
 * Navigated; UnsubscribeNavigation detaches from the frame.
 */
using System.Windows.Controls;

namespace CapCap.Contracts.Services;

public interface INavigationService
{
    event EventHandler<string> Navigated;

    bool CanGoBack { get; }

    void Initialize(Frame shellFrame);

    bool NavigateTo(string pageKey, object? parameter = null);

    void GoBack();

    void UnsubscribeNavigation();
}
