/*
 * Navigates the frame of the open dialog to pages found by the page service. Initialize binds it
 * to a frame and UnsubscribeNavigation releases it again. On each navigation the view model left
 * and the one shown are told, where they are INavigationAware, and Navigated carries the new view
 * model's full type name.
 */
using CapCap.Contracts.Services;
using CapCap.Contracts.ViewModels;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace CapCap.Services;

public class NavigationService : INavigationService
{
    private readonly IPageService _pageService;
    private Frame? _frame;
    private object? _lastParameterUsed;

    public event EventHandler<string>? Navigated;

    public bool CanGoBack => _frame?.CanGoBack ?? false;

    public NavigationService(IPageService pageService) { _pageService = pageService; }

    public void Initialize(Frame shellFrame)
    {
        if (_frame is null)
        {
            _frame = shellFrame;
            _frame.Navigated += OnNavigated;
        }
    }

    public void UnsubscribeNavigation()
    {
        if (_frame is not null)
        {
            _frame.Navigated -= OnNavigated;
            _frame = null;
        }
    }

    public void GoBack()
    {
        if (_frame is { CanGoBack: true } frame)
        {
            var vmBeforeNavigation = frame.GetDataContext();
            frame.GoBack();
            if (vmBeforeNavigation is INavigationAware navigationAware)
            {
                navigationAware.OnNavigatedFrom();
            }
        }
    }

    public bool NavigateTo(string pageKey, object? parameter = null)
    {
        var pageType = _pageService.GetPageType(pageKey);
        // The same page with the same parameter is not shown twice in a row.
        if (_frame!.Content?.GetType() == pageType && Equals(parameter, _lastParameterUsed))
        {
            return false;
        }

        var vmBeforeNavigation = _frame.GetDataContext();
        var navigated = _frame.Navigate(_pageService.GetPage(pageKey), parameter);
        if (navigated)
        {
            _lastParameterUsed = parameter;
            if (vmBeforeNavigation is INavigationAware navigationAware)
            {
                navigationAware.OnNavigatedFrom();
            }
        }
        return navigated;
    }

    private void OnNavigated(object sender, NavigationEventArgs e)
    {
        if (sender is Frame frame)
        {
            var dataContext = frame.GetDataContext();
            if (dataContext is INavigationAware navigationAware)
            {
                navigationAware.OnNavigatedTo(e.ExtraData);
            }
            Navigated?.Invoke(sender, dataContext?.GetType().FullName!);
        }
    }
}
