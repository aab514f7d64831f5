/*
 * Offers SetupArea, which returns a success flag, and two area rectangles, Area and ScreenArea.
 */
using System.Windows;

namespace CapCap.Contracts.Services;

public interface IAreaSettingService
{
    Rect Area { get; }

    Rect ScreenArea { get; }

    bool SetupArea();
}
