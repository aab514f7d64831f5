using CapCap.ViewModels;
using System.Windows;

namespace CapCap.Views;

public partial class AreaSettingWindow : Window
{
    public AreaSettingWindow(AreaSettingViewModel viewModel)
    {
        viewModel.SetResult = result => DialogResult = result;
        DataContext = viewModel;
        InitializeComponent();

        Loaded += (s, e) => viewModel.LoadedCommand.Execute(this);
        // The surface raises the mouse events, so it is their Source; the rectangle takes no hits.
        surface.MouseLeftButtonDown += (s, e) => viewModel.SetupStartCommand.Execute(e);
        surface.MouseMove += (s, e) => viewModel.MouseMoveCommand.Execute(e);
        surface.MouseLeftButtonUp += (s, e) => viewModel.SetupEndCommand.Execute(e);
    }
}
