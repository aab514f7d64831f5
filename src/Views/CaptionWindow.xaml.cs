/*
 * Wires a caption window's events to its view model's commands, passing the caption grid on load
 * and the event data for size changes and the mouse wheel. The view model closes the window
 * through CloseWindow, and the window's context menu reports when it opens and closes.
 */
using CapCap.ViewModels;
using System.Windows;
using System.Windows.Input;

namespace CapCap.Views;

public partial class CaptionWindow : Window
{
    public CaptionWindow(CaptionViewModel viewModel)
    {
        viewModel.CloseWindow = Close;
        DataContext = viewModel;
        InitializeComponent();

        Loaded += (s, e) => viewModel.CaptionLoadedCommand.Execute(captionGrid);
        SizeChanged += (s, e) => viewModel.CaptionSizeChangedCommand.Execute(e);
        captionGrid.SizeChanged += (s, e) => viewModel.GridSizeChangedCommand.Execute(e);
        Closing += (s, e) => viewModel.ClosingCommand.Execute(null);
        ContextMenu.Opened += (s, e) => viewModel.MenuOpenedCommand.Execute(null);
        ContextMenu.Closed += (s, e) => viewModel.MenuClosedCommand.Execute(null);
        MouseWheel += (s, e) => viewModel.MouseWheelCommand.Execute(e);
        MouseDown += (s, e) =>
        {
            if (e.ChangedButton == MouseButton.Middle) { viewModel.MiddleClickCommand.Execute(null); }
        };
        // DragMove blocks until the left button is released, so CaptionClickCommand runs before
        // the drag and CaptionMovedCommand runs only after it ends.
        MouseLeftButtonDown += (s, e) =>
        {
            viewModel.CaptionClickCommand.Execute(null);
            DragMove();
            viewModel.CaptionMovedCommand.Execute(null);
        };
    }
}
