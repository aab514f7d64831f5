using CapCap.Enums;

namespace CapCap.Tests;

/// <summary>
/// The names that the enums give for display.
/// </summary>
public class EnumExtendTests
{
    [Fact]
    public void EachLayoutModeIsNamedAfterItself()
    {
        Assert.Equal(("Text", "Item"), (LayoutMode.TextOnly.GetTypeName(), LayoutMode.Item.GetTypeName()));
    }
}
