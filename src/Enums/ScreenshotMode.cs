/*
 * Screenshot modes: one shot, repeat, or overlap.
 */
namespace CapCap.Enums;

public enum ScreenshotMode
{
    OneShot,
    Repeat,
    Overlap,
}
