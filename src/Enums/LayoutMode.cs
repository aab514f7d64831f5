/*
 * Layout choices; GetTypeName gives TextOnly the display name "Text".
 */
namespace CapCap.Enums;

public enum LayoutMode
{
    Text,
    Item,
    Manual,
    TextOnly,
}
