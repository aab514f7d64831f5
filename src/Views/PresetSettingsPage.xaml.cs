/*
 * A page bound to its PresetSettingsViewModel, set as its data context before the markup loads.
 */
using CapCap.ViewModels;
using System.Windows.Controls;

namespace CapCap.Views;

public partial class PresetSettingsPage : Page
{
    public PresetSettingsPage(PresetSettingsViewModel viewModel)
    {
        DataContext = viewModel;
        InitializeComponent();
    }
}
