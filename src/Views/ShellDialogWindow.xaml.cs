/*
 * A dialog window that relays its load, first render and close events to its view model. The view
 * model ends the dialog by setting DialogResult through SetResult, which closes a window shown
 * with ShowDialog. GetDialogFrame exposes the frame in which the dialog's pages are navigated.
 */
using CapCap.Contracts.Views;
using CapCap.ViewModels;
using MahApps.Metro.Controls;
using System.Windows.Controls;

namespace CapCap.Views;

public partial class ShellDialogWindow : MetroWindow, IShellDialogWindow
{
    public ShellDialogWindow(ShellDialogViewModel viewModel)
    {
        viewModel.SetResult = result => DialogResult = result;
        DataContext = viewModel;
        InitializeComponent();

        Loaded += (s, e) => viewModel.LoadedCommand.Execute(null);
        ContentRendered += (s, e) => viewModel.ContentRenderedCommand.Execute(null);
        Closed += (s, e) => viewModel.ClosedCommand.Execute(null);
    }

    public Frame GetDialogFrame() => dialogFrame;
}
