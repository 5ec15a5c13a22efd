/*
 * Parses DTS text and checks node lookup, property kinds and values, label handling and a rejected
 * value. It also reads a live tree through a fake shell that plays dtc, for both a working run and
 * a failed one.
 */
using System;
using Privito.Communication.Shells;
using Privito.DeviceTree;
using Privito.DeviceTree.Dts;

namespace Privito.Communication.Tests;

public class DeviceTreeTests
{
    /// <summary>
    /// The uart node has one property of each value kind: string, cells and bytes.
    /// </summary>
    private const string Dts = @"/dts-v1/;

/ {
    model = ""Privito board"";
    #address-cells = <1>;
    soc {
        uart@1000 {
            compatible = ""ns16550a"";
            reg = <0x1000 0x100>;
            mac = [00 15 5d 01 02 03];
        };
    };
};
";

    [Fact]
    public void DtsTextParsesAndNodeAndPropertyAreFound()
    {
        var doc = DtsParser.Parse(Dts);

        var uart = doc.GetNode("/soc/uart@1000");
        var reg = uart.GetProperty("reg");

        Assert.Equal(DtsPropertyKind.CellData, reg.Kind);
        // GetValue returns the value as it appears in the source, brackets and quotes included.
        Assert.Equal("<0x1000 0x100>", reg.GetValue());
        Assert.Equal("\"ns16550a\"", uart.GetProperty("compatible").GetValue());
        Assert.Equal("[00 15 5d 01 02 03]", uart.GetProperty("mac").GetValue());
        // GetNode throws when the path is not found.
        Assert.Throws<Exception>(() => doc.GetNode("/soc/spi@2000"));

        // A node with a label is found by its plain path.
        var labelled = DtsParser.Parse(Dts.Replace("uart@1000 {", "serial0: uart@1000 {"));
        // The node's Name keeps the label and its colon.
        Assert.Equal("serial0:uart@1000", labelled.GetNode("/soc/uart@1000").Name);
        // A value that is neither string, bytes nor cells fails the parse.
        Assert.False(DtsParser.TryParse(Dts.Replace("<0x1000 0x100>", "&uart0"), out _, out _));
    }

    [Fact]
    public void LiveTreeIsReadThroughDtc()
    {
        // The fake shell returns the DTS text as dtc's output.
        var tree = new DtcDeviceTree(new FakeShell(0, Dts));

        // The path is relative to the root and has no leading slash.
        var reg = tree.Root.Property("soc/uart@1000/reg");

        Assert.NotNull(reg);
        // Cells are big-endian, so the first cell is 0x1000.
        Assert.Equal(0x1000u, reg.ValueAsUint);
        // Node returns null for a missing path, where GetNode in the other test throws.
        Assert.Null(tree.Root.Node("soc/spi@2000"));
    }

    [Fact]
    public void FailingDtcIsReported()
    {
        var tree = new DtcDeviceTree(new FakeShell(1, ""));

        // The constructor returned normally, so the failing exit code surfaces only when Root is
        // read.
        Assert.ThrowsAny<Exception>(() => tree.Root);
    }

    /// <summary>
    /// Plays the shell for DtcDeviceTree: it returns a fixed exit code and output, and fails the
    /// test on any command that is not dtc.
    /// </summary>
    private class FakeShell : IShell
    {
        private readonly int _exitCode;
        private readonly string _output;

        public FakeShell(int exitCode, string output)
        {
            _exitCode = exitCode;
            _output = output;
        }

        public ShellPlatform Platform => ShellPlatform.Linux;

        public bool IsPasswordExpected => false;

        public void SetPassword(string password) => throw new NotSupportedException();

        public int Execute(string command, out string result, out string error)
        {
            Assert.StartsWith("dtc ", command);
            result = _output;
            // Error text is given only for a nonzero exit code.
            error = _exitCode == 0 ? "" : "dtc: not found";
            return _exitCode;
        }
    }
}
