using System;
using Privito.Common.PubSubEvents;
using Tools.Common.Settings;

namespace Tools.Tests
{
    public class SettingsTests
    {
        private class Manager : ISettingManager
        {
            public RecentScriptsSetting Recent { get; } = new RecentScriptsSetting();
            /// <summary>
            /// Every T is answered with the one RecentScriptsSetting, so only that type passes the
            /// cast.
            /// </summary>
            public T GetSetting<T>() where T : Setting => (T)(Setting)Recent;
            public object Get<T>() where T : Setting => GetSetting<T>().Value;
            public void Set<T>(object value) where T : Setting => GetSetting<T>().SetValue(value);
        }

        [Fact]
        public void RecentScriptsRoundTripThroughStorageText()
        {
            SettingManager.Configure(new Manager());
            var setting = SettingManager.GetSetting<RecentScriptsSetting>();
            setting.AddRecentScript("/s/a.vcs", "/s/b.vcs");
            // B.VCS matches b.vcs ignoring case, so the list stays at two entries: B.VCS first,
            // then a.vcs.
            setting.AddRecentScript("/s/B.VCS");

            var stored = setting.Save();
            var loaded = new RecentScriptsSetting();
            // Parse turns the saved text back into a value, which SetValue then applies to a new
            // setting.
            loaded.SetValue(loaded.Parse(stored));

            Assert.Equal("RecentScripts", loaded.Name);
            // Newest first; a path already listed (ignoring case) is not repeated.
            Assert.Equal(new[] { "/s/B.VCS", "/s/a.vcs" }, loaded.RecentScripts);
        }

        private enum Mode { Off, On }

        private class ModeSetting : Setting
        {
            public override Type ValueType => typeof(Mode);
            public override object ValueDefault => Mode.Off;
        }

        [Fact]
        public void SettingParsesStoredTextRejectsWrongTypeAndPublishesChange()
        {
            var aggregator = new DefaultEventAggregator();
            EventAggregator.Configure(aggregator);
            SettingChangedEvent published = null;
            Action<SettingChangedEvent> handler = e => published = e;
            aggregator.Subscribe(handler);
            var setting = new ModeSetting();

            Assert.Equal(Mode.Off, setting.Value);
            setting.SetValue(setting.Parse("On"));
            // A plain string is refused because the value type is Mode; only Parse turns text into
            // the enum.
            Assert.Throws<ArgumentException>(() => setting.SetValue("On"));

            Assert.Equal(Mode.On, setting.Value);
            Assert.Equal("On", setting.Save());
            Assert.Same(setting, published.Setting);
            // The name is the class name without its Setting suffix, as RecentScripts in the test
            // above shows too.
            Assert.Equal("Mode", published.Name);
            // Keeps the handler reachable through the asserts, so the test does not depend on how
            // the aggregator holds its subscribers.
            GC.KeepAlive(handler);
        }
    }
}
