/*
 * A page bound to its KeyBindingsViewModel, set as its data context before the markup loads.
 */
using CapCap.ViewModels;
using System.Windows.Controls;

namespace CapCap.Views;

public partial class KeyBindingsPage : Page
{
    public KeyBindingsPage(KeyBindingsViewModel viewModel)
    {
        DataContext = viewModel;
        InitializeComponent();
    }
}
