/*
 * Tests FirmwareVersion parsing, formatting, ordering and carrying arithmetic, then
 * FirmwareVersionSet parsing of wildcards and ranges per chip family, merging of adjacent ranges
 * and subtraction. Each assert uses a small worked case at the point where the rule applies, such
 * as a 255 part carrying over or a subtraction splitting a range.
 */
using Privito.Abstractions;

namespace Privito.Abstractions.Tests
{
    public class FirmwareVersionTests
    {
        [Fact]
        public void ParsesFormatsAndOrdersVersions()
        {
            Assert.True(FirmwareVersion.TryParse("7.0.5.2", out var version));
            Assert.Equal(FirmwareVersion.FW_7_0_5_2, version);
            Assert.Equal("7.0.5.2", version.ToString());
            Assert.Equal("4.1.38", FirmwareVersion.FW_4_1_38.ToString());

            // The revision orders below the next patch.
            Assert.True(FirmwareVersion.FW_7_0_3 < version && version < FirmwareVersion.FW_7_0_6);
            Assert.True(version.IsGE(7, 0, 5) && version.IsL(7, 0, 6));
            Assert.Equal(FirmwareVersion.FW_7_0_6, FirmwareVersion.Max(version, FirmwareVersion.FW_7_0_6));
        }

        [Theory]
        [InlineData("1.2")]
        [InlineData("1.2.3.4.5")]
        [InlineData("1.x.3")]
        [InlineData(null)]
        public void RejectsMalformedText(string text)
        {
            Assert.False(FirmwareVersion.TryParse(text, out _));
        }

        [Fact]
        public void IncrementAndDecrementCarryOverParts()
        {
            // A patch of 255 carries into the minor part, and decrementing 1.0.0 borrows down to
            // 0.255.255; 255.255.255 stays put when incremented.
            Assert.Equal(new FirmwareVersion(1, 3, 0), new FirmwareVersion(1, 2, 255).Increment());
            Assert.Equal(new FirmwareVersion(0, 255, 255), new FirmwareVersion(1, 0, 0).Decrement());
            Assert.Equal(new FirmwareVersion(255, 255, 255), new FirmwareVersion(255, 255, 255).Increment());
            // With wildcards on, trailing parts of 255 print as "*".
            Assert.Equal("1.*", new FirmwareVersion(1, 255, 255).Format(true));
            Assert.Equal("1.2.*", new FirmwareVersion(1, 2, 255).Format(true));
        }

        [Fact]
        public void VersionSetParsesWildcardsAndRanges()
        {
            // "1.*" covers 1.0.0 through 1.255.255, and "2.3.4-2.5.*" covers 2.3.4 through
            // 2.5.255.
            var set = FirmwareVersionSet.Parse(ChipFamily.VS6320, "1.*, 2.3.4-2.5.*");

            Assert.True(set.Includes(ChipFamily.VS6320, new FirmwareVersion(1, 200, 7)));
            Assert.True(set.Includes(ChipFamily.VS6320, new FirmwareVersion(2, 5, 99)));
            // 2.3.3 lies just below the range start and 2.6.0 just above its wildcard end.
            Assert.False(set.Includes(ChipFamily.VS6320, new FirmwareVersion(2, 3, 3)));
            Assert.False(set.Includes(ChipFamily.VS6320, new FirmwareVersion(2, 6, 0)));
            // Aliases name one family.
            Assert.True(set.Includes(ChipFamily.Vs6320, new FirmwareVersion(1, 0, 0)));
            Assert.False(set.Includes(ChipFamily.Dan, new FirmwareVersion(1, 0, 0)));
            Assert.True(new FirmwareVersion(2, 4, 0).IsInRange("2.3.4-2.5.*"));
        }

        [Fact]
        public void VersionSetMergesNeighboursAndSplitsOnSubtract()
        {
            // 1.2.* ends at 1.2.255, right before 1.3.0, so the two ranges join into 1.0.0-1.4.0.
            var set = FirmwareVersionSet.Parse(ChipFamily.Dan, "1.0.0-1.2.*, 1.3.0-1.4.0");
            Assert.Single(set.Ranges);
            Assert.Equal("Dan: 1.0.0-1.4.0", set.ToString());

            // Removing 1.2.* splits the merged range into 1.0.0-1.1.255 and 1.3.0-1.4.0.
            set.SubstractRanges(FirmwareVersionSet.Parse(ChipFamily.Dan, "1.2.*"));
            Assert.Equal("Dan: 1.0.0-1.1.255, Dan: 1.3.0-1.4.0", set.ToString());
        }
    }
}
