/*
 * Points the window's webView at Manual.html in the application directory.
 */
using System.IO;
using System.Windows;

namespace CapCap.Views;

public partial class HelpWindow : Window
{
    public HelpWindow()
    {
        InitializeComponent();
        webView.Source = new Uri(Path.Combine(AppContext.BaseDirectory, "Manual.html"));
    }
}
