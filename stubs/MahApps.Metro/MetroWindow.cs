// Stands in for the MahApps.Metro package, which the registry here does not serve; it holds only
// what the program calls. A MetroWindow is a plain WPF window here.
using System.Windows;

namespace MahApps.Metro.Controls;

public class MetroWindow : Window
{
}
