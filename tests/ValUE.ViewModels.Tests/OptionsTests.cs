/*
 * Drives the options dialog's view models against the static settings. The general page loads
 * values in display units, and Apply writes them back. Restoring defaults changes only the page
 * until Apply is run. An applied value survives exit and restart through the settings file, and an
 * out-of-range value marks the page as erroneous and blocks a change of page.
 */
using System.Linq;
using System.Xml.Linq;
using ValUE.Common.Settings;
using ValUE.ViewModels.Options;

namespace ValUE.ViewModels.Tests
{
    public class OptionsTests
    {
        [Fact]
        public void OptionsPagesLoadApplyAndRestoreDefaults()
        {
            ValUESettings.SetToDefault();
            ValUESettings.DiscoveryInterval = 20000;
            ValUESettings.ExcludedComPorts = new uint[] { 7 };

            var options = new OptionsMainViewModel();
            var general = options.Groups.OfType<OptionsGeneralViewModel>().Single();
            // Load: milliseconds are shown as seconds, lists as comma separated text.
            Assert.Equal(20, general.DiscoveryInterval);
            Assert.Equal("7", general.ExcludedComPorts);

            general.DiscoveryInterval = 30;
            // The empty item between the commas is dropped, giving 3 and 5.
            general.ExcludedComPorts = "3,,5";
            var accepted = false;
            // The flag records that Apply invoked AcceptAction.
            options.AcceptAction = () => accepted = true;
            options.ApplySettingsCommand.Execute(null);
            Assert.True(accepted);
            Assert.Equal(30000, ValUESettings.DiscoveryInterval);
            Assert.Equal(new uint[] { 3, 5 }, ValUESettings.ExcludedComPorts);

            // Defaults change the pages only; Apply stores them.
            options.SetToDefaultCommand.Execute(null);
            // The default of 10 seconds shown here matches the 10000 ms stored after Apply.
            Assert.Equal(10, general.DiscoveryInterval);
            Assert.Equal(30000, ValUESettings.DiscoveryInterval);
            options.ApplySettingsCommand.Execute(null);
            Assert.Equal(10000, ValUESettings.DiscoveryInterval);
            Assert.Equal(ExcludedComPortsSetting.DefaultList, ValUESettings.ExcludedComPorts);
        }

        [Fact]
        public void AppliedOptionIsSavedOnExitAndLoadedByTheNextStart()
        {
            var options = new OptionsMainViewModel { AcceptAction = () => { } };
            // 2 seconds is stored as 2000 ms.
            options.Groups.OfType<OptionsGeneralViewModel>().Single().DiscoveryInterval = 2;
            options.ApplySettingsCommand.Execute(null);

            // Exit writes the settings file that the XML check reads; SetToDefault then clears
            // memory, so the value seen after Start can only come from the file.
            Bootstrapper.Exit();
            Assert.Equal("2000", XDocument.Load(ValUESettings.SettingsStorageFile).Root.Element("DiscoveryInterval").Value);
            ValUESettings.SetToDefault();
            TestSetup.Start();
            Assert.Equal(2000, ValUESettings.DiscoveryInterval);
        }

        [Fact]
        public void ValidatorRefusesBadValueAndPageReportsIt()
        {
            ValUESettings.SetToDefault();
            var options = new OptionsMainViewModel();
            var general = (OptionsGeneralViewModel)options.SelectedGroup;
            Assert.True(options.IsSettingsOk);

            // 70000 exceeds 65535, the upper bound named in the error message.
            general.DiscoveryInterval = 70000;
            Assert.True(general.HasErrors);
            Assert.Equal("Value must be in range from 0 to 65535", general.GetErrors(nameof(general.DiscoveryInterval)).Cast<string>().Single());
            Assert.False(options.IsSettingsOk);
            // Another page cannot be chosen while this one has errors.
            Assert.ThrowsAny<System.Exception>(() => options.SelectedGroup = options.Groups.Last());

            // A valid value clears the error, and the page becomes acceptable again.
            general.DiscoveryInterval = 5;
            Assert.False(general.HasErrors);
            Assert.Empty(general.GetErrors(nameof(general.DiscoveryInterval)));
            Assert.True(options.IsSettingsOk);
        }
    }
}
