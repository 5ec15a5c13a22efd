using System.IO;
using System.Xml.Linq;
using Privito.Abstractions;
using Privito.Images;
using Privito.Leaves;
using ValUE.Business.Upt;

namespace ValUE.Business.Tests
{
    public class UptPackageTests
    {
        /// <summary>
        /// The database is parsed from inline XML, so the test needs no database file; its single
        /// leaf ranges from 0 to 100, and 42 falls inside that range.
        /// </summary>
        static LeafDatabase Database() => new LeafDatabase(new XmlDatabase(XDocument.Parse(
            "<PRIVITO version=\"1.0.0\" maxfwver=\"0.0.0\" name=\"VS6320\"><Leaf>" +
            "<Branch>System</Branch><Category>Info</Category><LeafName>Mode</LeafName><Address>0.1.3.1</Address>" +
            "<Type>Integer</Type><Size>4</Size><DefValue>0</DefValue><Value><Min>0</Min><Max>100</Max></Value>" +
            "<BU>No</BU><LocalPermission>RW</LocalPermission><RemotePermission>RO</RemotePermission><Role>User</Role>" +
            "<Chip><VS6320>true</VS6320></Chip><Side><TX>true</TX><RX>true</RX></Side><FW><MinVer></MinVer><MaxVer></MaxVer></FW><Info>test</Info>" +
            "</Leaf></PRIVITO>")));

        [Fact]
        public void SavedPackageLoadsWithItsLeafAndHeader()
        {
            var db = Database();
            var path = Path.Combine(Directory.CreateTempSubdirectory().FullName, "settings.upt");
            var package = new UptPackage(db, ChipFamily.VS6320);
            package.AddLeaf("0.1.3.1").SetValue("42");
            package.Save(path, ChipType.VS6320, ChipSide.RX, new FirmwareVersion(7, 1, 15), new UptFileNumber(1, 2, 3, 4));

            // Image.Load has to recognise the saved file as a UptImage; IsAssignableFrom fails the
            // test otherwise and returns the cast image.
            var loaded = new UptPackage(db, Assert.IsAssignableFrom<UptImage>(Image.Load(path)));

            Assert.Equal("42", loaded["0.1.3.1"].FormatValue());
            Assert.Equal(ChipSide.RX, loaded.Side);
            Assert.Equal(new FirmwareVersion(7, 1, 15), loaded.FwVersion);
            Assert.Empty(loaded.UnsupportedAddresses);
        }
    }
}
