/*
 * Image filter kinds: none, or the basic one.
 */
namespace CapCap.Enums;

public enum ImageFilterType
{
    None,
    Basic,
}
