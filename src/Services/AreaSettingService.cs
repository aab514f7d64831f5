/*
 * Shows the area-selection window as a modal dialog. When the user confirms, it keeps the chosen
 * area and screen area from the window's view model. A cancelled dialog, or no window from the
 * provider, returns false and leaves the previous values in place.
 */
using CapCap.Contracts.Services;
using CapCap.ViewModels;
using CapCap.Views;
using System.Windows;

namespace CapCap.Services;

public class AreaSettingService : IAreaSettingService
{
    private readonly IServiceProvider _serviceProvider;
    public Rect Area { get; private set; }
    public Rect ScreenArea { get; private set; }

    public AreaSettingService(IServiceProvider serviceProvider) { _serviceProvider = serviceProvider; }

    public bool SetupArea()
    {
        if (_serviceProvider.GetService(typeof(AreaSettingWindow)) is Window window)
        {
            if (window.ShowDialog() is true && window.DataContext is AreaSettingViewModel viewModel)
            {
                Area = viewModel.Area;
                ScreenArea = viewModel.ScreenArea;
                return true;
            }
        }
        return false;
    }
}
