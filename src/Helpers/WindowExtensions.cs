using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace CapCap;

public static class WindowExtensions
{
    /// <summary>
    /// The data context of the page shown in the frame.
    /// </summary>
    public static object? GetDataContext(this Frame frame) => (frame.Content as FrameworkElement)?.DataContext;

    /// <summary>
    /// The data context of the page in the window's frame, else the window's own.
    /// </summary>
    public static object? GetDataContext(this Window window) => window.Content is Frame frame ? frame.GetDataContext() : window.DataContext;

    /// <summary>
    /// The window's top-left corner in screen pixels.
    /// </summary>
    public static Point LocationToScreen(this Window window)
    {
        var dpi = VisualTreeHelper.GetDpi(window);
        return new Point(window.Left * dpi.DpiScaleX, window.Top * dpi.DpiScaleY);
    }

    /// <summary>
    /// Moves the window so that its top-left corner is at the screen pixel (x, y).
    /// </summary>
    public static void LocationFromScreen(this Window window, int x, int y)
    {
        var dpi = VisualTreeHelper.GetDpi(window);
        window.Left = x / dpi.DpiScaleX;
        window.Top = y / dpi.DpiScaleY;
    }
}
