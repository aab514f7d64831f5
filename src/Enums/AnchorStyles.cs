/*
 * Anchoring choices: none, one of the four edges, or automatic.
 */
namespace CapCap.Models;

public enum AnchorStyles
{
    None,
    Top,
    Bottom,
    Left,
    Right,
    Auto,
}
