/*
 * Hosts the translator configuration page, taking its view model from the caller and setting it as
 * the data context before the XAML loads.
 */
using CapCap.ViewModels;
using System.Windows.Controls;

namespace CapCap.Views
{
    /// <summary>
    /// TranslatorConfigurationPage.xaml の相互作用ロジック
    /// </summary>
    public partial class TranslatorConfigurationPage : Page
    {
        public TranslatorConfigurationPage(TranslatorConfigurationViewModel viewModel)
        {
            DataContext = viewModel;
            InitializeComponent();
        }
    }
}
