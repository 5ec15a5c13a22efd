/*
 * Tests the XML leaf database: loading a main file with its extension file, lookup by address,
 * chip and firmware version, field formatting, diffs between two databases, collection round
 * trips, and validation of broken input. Leaf builds one leaf element and Database wraps leaves in
 * a root that carries a version. Parse turns the XML into an XmlDatabase without touching disk.
 * Tests that need real files write them into fresh temp folders.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Privito.Abstractions;
using Privito.Leaves;
using Privito.Leaves.Fields;

namespace Privito.LeavesImages.Tests;

public class LeafDatabaseTests
{
    /// <summary>
    /// Every leaf is an Integer under System.Info with default 0, range 0..100, remote RO, valid
    /// for VS6320 on both sides. The extra XML goes right after the value range, so a test can add
    /// Overrides or a Parameter there.
    /// </summary>
    static string Leaf(string address, string name, int size = 4, string extra = "", string permission = "RW") => $@"
  <Leaf>
    <Branch>System</Branch><Category>Info</Category><LeafName>{name}</LeafName><Address>{address}</Address>
    <Type>Integer</Type><Size>{size}</Size><DefValue>0</DefValue><Value><Min>0</Min><Max>100</Max></Value>{extra}
    <BU>No</BU><LocalPermission>{permission}</LocalPermission><RemotePermission>RO</RemotePermission><Role>User</Role>
    <Chip><VS6320>true</VS6320></Chip><Side><TX>true</TX><RX>true</RX></Side><FW><MinVer></MinVer><MaxVer></MaxVer></FW><Info>test</Info>
  </Leaf>";

    /// <summary>
    /// maxfwver is always 0.0.0 and the name is always VS6320. A test that needs another family
    /// replaces the name in the returned text.
    /// </summary>
    static string Database(string version, params string[] leaves) =>
        $"<PRIVITO version=\"{version}\" maxfwver=\"0.0.0\" name=\"VS6320\">{string.Concat(leaves)}</PRIVITO>";

    static XmlDatabase Parse(string xml) => new XmlDatabase(XDocument.Parse(xml));

    [Fact]
    public void LoadsMainAndExtensionFileAndFindsLeafByAddress()
    {
        // The main file takes the name XmlFile gives for the family, and ResolveExtensionPath
        // derives the extension's path from it, so both files share one temp folder.
        var path = Path.Combine(Directory.CreateTempSubdirectory().FullName, XmlFile.GetXmlFileName("VS6320"));
        File.WriteAllText(path, Database("1.2.3",
            Leaf("0.1.3.0", "VersionID"),
            Leaf("0.1.3.1", "Mode", extra: "<Overrides><Override MinFwVersion=\"2.0.0\"><Size>8</Size></Override></Overrides>")));
        File.WriteAllText(XmlFile.ResolveExtensionPath(path), "<PRIVITO version=\"1.2.3\" name=\"VS6320\"><Leaf><Address>0.1.3.0</Address><Fields>" +
            "<Field><FieldName>Major</FieldName><Type>Integer</Type><Size>2</Size></Field>" +
            "<Field><FieldName>Minor</FieldName><Type>IntegerHex</Type><Size>2</Size></Field></Fields></Leaf></PRIVITO>");

        var xmlDb = XmlDatabase.Load(path);
        Assert.Empty(xmlDb.Issues);
        Assert.Equal(ChipFamily.VS6320, xmlDb.Family);
        Assert.Equal(new FirmwareVersion(1, 2, 3), xmlDb.Version);
        var db = new LeafDatabase(xmlDb);

        var leaf = db.FindLeaf("0.1.3.0", ChipType.VS6320);
        Assert.Equal("System.Info.VersionID", leaf.FullName);
        // Each two-byte field reads high byte first: 0x00 0x01 is 1, and 0x00 0x1A prints in hex
        // because Minor is IntegerHex.
        Assert.Equal("{ \"Major\":1, \"Minor\":0x1A }", leaf.Data.Fields.FormatValue(new byte[] { 0, 1, 0, 0x1A }));
        // An unknown address gives null rather than throwing.
        Assert.Null(db.FindLeaf("0.1.9.9"));

        // The override covers 2.0.0 and later; earlier firmware keeps the base definition.
        Assert.Equal(4, db.FindLeaf("0.1.3.1", new LeafFilter(ChipType.VS6320, null, new FirmwareVersion(1, 5, 0))).Size);
        Assert.Equal(8, db.FindLeaf("0.1.3.1", new LeafFilter(ChipType.VS6320, null, new FirmwareVersion(2, 1, 0))).Size);
    }

    [Fact]
    public void DiffListsAddedRemovedAndChangedLeaves()
    {
        // The base database holds A, B and D. The work database has A with size 8, a new C and an
        // unchanged D, so D is missing from every diff list.
        var baseDb = new LeafDatabase(Parse(Database("1.0.0", Leaf("0.1.3.0", "A"), Leaf("0.1.3.1", "B"), Leaf("0.1.3.3", "D"))));
        var workDb = new LeafDatabase(Parse(Database("1.1.0", Leaf("0.1.3.0", "A", size: 8),
            Leaf("0.1.3.2", "C", extra: "<Parameter><Size>2</Size><Default>7</Default><IndexSize>1</IndexSize></Parameter>"), Leaf("0.1.3.3", "D"))));

        var diff = LeafDatabaseDiff.GetDiff(baseDb, workDb);

        Assert.Equal("0.1.3.2", diff.Additions.Single().Address.ToString());
        // The addition's change text has the parameter's index size on a line of its own.
        Assert.Contains("Parameter Index Size: 1" + Environment.NewLine, diff.Additions.Single().Change);
        Assert.Equal("0.1.3.1", diff.Removals.Single().Address.ToString());
        var update = diff.Updates.Single();
        Assert.Equal("0.1.3.0", update.Address.ToString());
        Assert.Contains("Size", update.Change);
        // The version change is reported apart from the leaf changes, as old --> new.
        Assert.Contains("1.0.0 --> 1.1.0", diff.VersionUpdates.Single().Change);

        // A group that only lost one family's definition is an update too.
        var vs6321 = Parse(Database("1.0.0", Leaf("0.1.3.0", "A", size: 8)).Replace("VS6320", "VS6321"));
        var lost = LeafDatabaseDiff.GetDiff(new LeafDatabase(Parse(Database("1.0.0", Leaf("0.1.3.0", "A"))), vs6321),
            new LeafDatabase(Parse(Database("1.0.0", Leaf("0.1.3.0", "A")))));
        Assert.Contains("Location removed", lost.Updates.Single().Change);
    }

    [Fact]
    public void CollectionWithoutNameAndFourByteCountReadsBackAsWritten()
    {
        // The definition gives only a LengthSize of 4 and no Length. After Serialize and a second
        // parse, Length must still read uint.MaxValue.
        var fields = new FieldsDefinition(XElement.Parse("<Fields><Collection><LengthSize>4</LengthSize><Fields>" +
            "<Field><FieldName>X</FieldName><Type>Integer</Type><Size>1</Size></Field></Fields></Collection></Fields>"));
        var again = new FieldsDefinition(fields.Serialize());
        Assert.Equal(uint.MaxValue, again.InnerCollections.Single().Length);
    }

    [Fact]
    public void FullLengthCollectionSkipsItsUnusedSlots()
    {
        var fields = new FieldsDefinition(XElement.Parse("<Fields><Collection><CollectionName>L</CollectionName><Length>3</Length>" +
            "<ForceFullLength>true</ForceFullLength><Fields><Field><FieldName>X</FieldName><Type>Integer</Type><Size>1</Size></Field></Fields></Collection>" +
            "<Field><FieldName>Y</FieldName><Type>Integer</Type><Size>1</Size></Field></Fields>"));
        // Byte 1 is the count 1 and X is 7. Bytes 0, 0 are the two unused slots, skipped because
        // ForceFullLength reserves all 3. Then comes Y, 9.
        Assert.Equal("{ \"L\":[{ \"X\":7 }], \"Y\":9 }", fields.FormatValue(new byte[] { 1, 7, 0, 0, 9 }));
    }

    [Fact]
    public void ValidationReportsBrokenFiles()
    {
        // Schema: a permission outside None/RO/WO/RW is fatal, so the database gives no leaves.
        var broken = Parse(Database("1.0.0", Leaf("0.1.3.0", "A"), Leaf("0.1.3.1", "B", permission: "XX")));
        // Exactly one fatal, addressed at the leaf with the bad permission.
        var fatal = broken.Fatals.Single();
        Assert.Equal("0.1.3.1", fatal.Address);
        // Even the valid leaf A is dropped once any fatal exists.
        Assert.Empty(new LeafDatabase(broken).Leaves);

        // Logic: a parameter longer than the leaf is an error; the database still loads.
        var illogical = Parse(Database("1.0.0", Leaf("0.1.3.0", "A", size: 1, extra: "<Parameter><Size>2</Size></Parameter>")));
        Assert.False(illogical.HasFatals);
        Assert.Equal("0.1.3.0", illogical.Errors.Single().Address);

        // A file that is not XML is kept as the loading error, not thrown.
        var file = Path.Combine(Directory.CreateTempSubdirectory().FullName, "VS6320.xml");
        File.WriteAllText(file, "<PRIVITO version=");
        Assert.False(XmlDatabase.Load(file).IsLoaded);

        // A Fields fragment with an unknown field type is refused.
        Assert.Throws<Exception>(() => FieldsParser.Parse("<Fields><Field><FieldName>X</FieldName><Type>Float</Type><Size>1</Size></Field></Fields>"));
    }
}
