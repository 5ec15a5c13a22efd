/*
 * Exercises the static settings registry: a save and load round trip through the XML storage file,
 * and fallback to defaults for bad or missing entries. It also reads and writes back every public
 * static property, checks the edition and admin-mode gates on some setters, and looks up one
 * resource string. Each test that touches settings resets them to defaults first, because they are
 * shared statics.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using ValUE.Common;
using ValUE.Common.Resources;
using ValUE.Common.Settings;

namespace ValUE.Tests
{
    public class SettingsTests
    {
        [Fact]
        public void SettingsAreSavedAndLoaded()
        {
            ValUESettings.SetToDefault();
            ValUESettings.DiscoveryInterval = 20000;
            // The duplicate 7 is dropped but the order is kept, so both the file and the reloaded
            // list hold 7 then 3.
            ValUESettings.ExcludedComPorts = new uint[] { 7, 3, 7 };
            ValUESettings.I2cAddresses = new byte[] { 0x50, 0x51 };
            ValUESettings.AddAPhyRemoteSession("Host-A", "S3,crT");
            ValUESettings.Save();

            Assert.StartsWith(TestSetup.ConfigHome, ValUESettings.SettingsStorageFile);
            var xml = XDocument.Load(ValUESettings.SettingsStorageFile).Root;
            Assert.Equal("ValUESettings", xml.Name.LocalName);
            Assert.Equal(new[] { "7", "3" }, xml.Element("ExcludedComPorts").Elements("unsignedInt").Select(x => x.Value));
            // The byte array is stored as one Base64 string rather than as one element per byte.
            Assert.Equal(Convert.ToBase64String(new byte[] { 0x50, 0x51 }), xml.Element("I2cAddresses").Value);

            // Resetting before Load proves that the later values come from the file and not from
            // memory.
            ValUESettings.SetToDefault();
            Assert.Equal(DiscoveryIntervalSetting.DefaultInterval, ValUESettings.DiscoveryInterval);

            ValUESettings.Load();
            Assert.Equal(20000, ValUESettings.DiscoveryInterval);
            Assert.Equal(new uint[] { 7, 3 }, ValUESettings.ExcludedComPorts);
            Assert.Equal(new byte[] { 0x50, 0x51 }, ValUESettings.I2cAddresses);
            // Only the address is lower-cased; the secret keeps its case and characters.
            Assert.Equal(new[] { "host-a#S3,crT" }, ValUESettings.APhyRemoteSessions);
        }

        [Fact]
        public void BadOrMissingEntriesFallBackToDefaults()
        {
            ValUESettings.SetToDefault();
            ValUESettings.Save();
            // Overwrites the file just saved with an upper-cased element name, an unparsable retry
            // count, a timeout of 5 and an entry named ProgrammerRecentFiles that RecentImages
            // reads.
            File.WriteAllText(ValUESettings.SettingsStorageFile,
                "<ValUESettings><DISCOVERYINTERVAL>15000</DISCOVERYINTERVAL><RetryCount>many</RetryCount>" +
                "<DeviceResponseTimeout>5</DeviceResponseTimeout><ProgrammerRecentFiles>/a.hex</ProgrammerRecentFiles></ValUESettings>");
            // These in-memory values differ from the defaults, so the asserts show that Load
            // replaces them even when the file has no usable entry for them.
            ValUESettings.RetryCount = 7;
            ValUESettings.DeviceResponseTimeout = 800;
            ValUESettings.SoundsEnabled = false;

            ValUESettings.Load();

            // Names match ignoring case; an old storage name is still read.
            Assert.Equal(15000, ValUESettings.DiscoveryInterval);
            Assert.Equal(new[] { "/a.hex" }, ValUESettings.RecentImages);
            // Unparsable and out-of-range values, and missing entries, take the defaults.
            Assert.Equal(RetryCountSetting.DefaultCount, ValUESettings.RetryCount);
            Assert.Equal(DeviceResponseTimeoutSetting.DefaultTimeout, ValUESettings.DeviceResponseTimeout);
            Assert.True(ValUESettings.SoundsEnabled);
        }

        [Fact]
        public void EverySettingPropertyHasItsSetting()
        {
            ValUESettings.SetToDefault();
            // Any exception from a getter or setter fails the test; nothing else is asserted.
            foreach (var property in typeof(ValUESettings).GetProperties(BindingFlags.Public | BindingFlags.Static))
            {
                var value = property.GetValue(null);
                if (property.CanWrite)
                {
                    property.SetValue(null, value);
                }
            }
        }

        [Fact]
        public void EditionAndAdminGatesRefuseValues()
        {
            // The refusals below are checked under the default edition, so the test first asserts
            // that this edition is the one running.
            Assert.Equal(ValUEEdition.Default, ValUEEnv.Edition);
            ValUESettings.SetToDefault();

            // Switching local ports off needs the RnD edition; extra baud rates too.
            Assert.Throws<ArgumentException>(() => ValUESettings.LocalPortsEnabled = false);
            Assert.Throws<ArgumentException>(() => ValUESettings.AddUartBaudRate(921600));
            ValUESettings.AddUartBaudRate(460800);
            // The accepted rate is appended after 115200.
            Assert.Equal(new[] { 115200, 460800 }, ValUESettings.UartBaudRateDetectionList);

            // A non-default I2C bit rate needs admin mode.
            Assert.Throws<ArgumentException>(() => ValUESettings.I2cBitRate = 100);
            try
            {
                ValUEEnv.IsAdminMode = true;
                ValUESettings.I2cBitRate = 100;
                Assert.Equal(100, ValUESettings.I2cBitRate);
            }
            finally
            {
                // Admin mode and the settings are restored in finally so that later tests, which
                // share these statics, start from defaults.
                ValUEEnv.IsAdminMode = false;
                ValUESettings.SetToDefault();
            }
        }

        [Fact]
        public void CommonStringsComeFromResources()
        {
            Assert.Equal("Com", CommonStrings.Com);
        }
    }
}
