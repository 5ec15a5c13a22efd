/*
 * Parses a small register INI text and checks registers, fields, descriptions, predefined values
 * and address spaces. It also checks that a repeated register name is reported as an issue, that
 * malformed text fails without an exception, and the signed field rules.
 */
using System.Linq;
using Privito.Regs;

namespace Privito.Base.Tests;

public class RegIniTests
{
    // Register line: _NAME <kind> <address, decimal> <width> <flags> <default, b/h/d prefix> [access].
    // Field line: NAME <kind> <flags> <offset> <length>.
    private const string Ini = """
        ; register map of a test chip
        ;'[SPACES]
        ;'MAIN 80 8
        ; REGISTER CTRL
        ; REG_DESC CTRL Control register
        _CTRL 0 4096 32 0 h00000005 RW
        EN 0 0 0 1
        ; Desc_EN Enables the block
        >>DESC EN = 2,h0,Off,h1,On
        MODE 0 0 1 3
        ; REGISTER STATUS
        _STATUS 0 4100 32 0 h0 ro
        BUSY 0 0 0 1
        ; REGISTER CTRL
        _CTRL 0 4104 32 0 h0
        """;

    [Fact]
    public void ParsesRegistersFieldsAndReportsDuplicate()
    {
        // The error message is shown only if parsing fails.
        Assert.True(RegInifileParserV3.TryParse("test.ini", Ini, out var db, out var error), error?.Message);

        // The second _CTRL line is not added as a register, so only two names remain, in file
        // order.
        Assert.Equal(new[] { "CTRL", "STATUS" }, db.Regs.Select(r => r.Name));
        var ctrl = db.GetReg(RegUri.Parse("CTRL"));
        // The address column is decimal: 4096 is 0x1000.
        Assert.Equal(4096u, (uint)ctrl.Address);
        // The 'h' prefix marks hex, so h00000005 is 5.
        Assert.Equal(5u, ctrl.DefaultValue);
        Assert.Equal("Control register", ctrl.Description);
        // The lower-case name still resolves, and the "ro" access column gives ReadOnly.
        Assert.Equal(RegAccess.ReadOnly, db.FindReg(RegUri.Parse("status")!, true).Access);
        Assert.Equal(0x80000000u, db.Spaces["MAIN"].BaseAddress);

        var uri = RegUri.ParseField("CTRL.MODE");
        var mode = db.GetReg(uri).Fields[uri.Field];
        Assert.Equal((1, 3), (mode.Offset, mode.Length));
        // 0b1010 shifted right by offset 1 is 0b101, kept to 3 bits: 5.
        Assert.Equal(5u, mode.ExtractFieldValue(0b1010));
        var en = ctrl.Fields["EN"];
        Assert.Equal("Enables the block", en.Comment);
        // The DESC line gives a count of 2 followed by value/name pairs, so value 1 is named "On".
        Assert.Equal("On", en.PredefValues.GetName(1));

        var duplicate = Assert.Single(db.Issues, i => i.Message.StartsWith("Register name duplication"));
        Assert.Equal(RegDbIssueSeverity.Error, duplicate.Severity);
        // The duplicate's address, 4104, is printed as hex h00001008.
        Assert.Contains("h00001008", duplicate.Message);
    }

    [Fact]
    public void RejectsTextOutOfFormat()
    {
        Assert.False(RegInifileParserV3.TryParse("bad.ini", "; REGISTER X\nnot a register line", out _, out var error));
        Assert.Contains("unexpected", error.Message);
        // A predefined-value count that does not match its pairs is an error, not an exception.
        Assert.False(RegInifileParserV3.TryParse("bad.ini", Ini.Replace("= 2,h0", "= 3,h0"), out _, out _));
        // GetReg throws on an unknown name rather than returning null.
        Assert.Throws<System.InvalidOperationException>(() => RegIniDatabase.Parse("t", Ini).GetReg(RegUri.Parse("NOPE")));
    }

    [Fact]
    public void FieldRules()
    {
        var reg = new RegDefinition(null, "R", (RegAddress)0x10u);
        var field = reg.Fields.Add("S", 4, 4);
        // The field is 0xF, which sign-extends from 4 bits to -1.
        Assert.Equal(-1, field.ExtractFieldValueS(0xF0));
        // -6 in 4 bits is 0b1010 (0xA); placed at bits 4 to 7 of 0xF5, it gives 0xA5.
        Assert.Equal(0xA5u, field.ApplyFieldValueS(0xF5, -6));
        var typed = new Reg(reg) { Value = 0x30 };
        Assert.Equal(3u, typed.FieldValue("S"));
        // 0x1F is kept to the field's 4 bits as 0xF; the low nibble of 0x30 is 0, so Value becomes
        // 0xF0.
        typed.FieldValue(0x1F, "S");
        Assert.Equal(0xF0u, typed.Value);
        // A field URI with no ".field" part is a FormatException.
        Assert.Throws<System.FormatException>(() => RegUri.ParseField("R"));
    }
}
