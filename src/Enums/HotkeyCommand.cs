/*
 * Actions a hotkey can trigger, with None meaning no action.
 */
namespace CapCap.Enums;

public enum HotkeyCommand
{
    None,
    NewCaption,
    Reload,
    IgnoreRepeat,
    HideCaption,
}
