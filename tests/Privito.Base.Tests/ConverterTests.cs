/*
 * Tests the enum Trim extension: the COLOR_ prefix goes, and a trailing _E goes only where
 * present.
 */
using Privito.Common;

namespace Privito.Base.Tests;

public class ConverterTests
{
    enum Color { COLOR_BLUE, COLOR_WHITE_E }

    [Fact]
    public void TrimEnumDropsThePrefixAndOnlyAnESuffix()
    {
        Assert.Equal("BLUE", Color.COLOR_BLUE.Trim());
        Assert.Equal("WHITE", Color.COLOR_WHITE_E.Trim());
    }
}
