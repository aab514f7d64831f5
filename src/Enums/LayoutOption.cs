/*
 * Bit flags, so both options can be set together, giving the value 3.
 */
namespace CapCap.Enums;

[Flags]
public enum LayoutOption
{
    None = 0,
    ParagraphDistance = 1,
    InsertBlank = 2,
}
