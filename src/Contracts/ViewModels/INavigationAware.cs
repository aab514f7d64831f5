/*
 * Lets a view model learn when navigation shows it, with the parameter, and when navigation leaves
 * it.
 */
namespace CapCap.Contracts.ViewModels;

public interface INavigationAware
{
    void OnNavigatedTo(object parameter);

    void OnNavigatedFrom();
}
