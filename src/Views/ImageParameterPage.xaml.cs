using CapCap.ViewModels;
using System.Windows.Controls;

namespace CapCap.Views;

public partial class ImageParameterPage : Page
{
    public ImageParameterPage(ImageParameterViewModel viewModel)
    {
        DataContext = viewModel;
        InitializeComponent();

        // The wheel zooms the image instead of scrolling it.
        imageViewer.PreviewMouseWheel += (s, e) => { viewModel.MouseWheelCommand.Execute(e); e.Handled = true; };
    }
}
