/*
 * Checks two layers of level selection for lines sent through Log4NetLogProvider to a
 * FileLogAppender. The provider's own levels decide first whether a level is enabled at all, and
 * the appender's LevelsMatchFilter then picks which levels land in the file. Each test writes to a
 * fresh file, resets the static provider before and after logging, then reads the file back.
 */
using System;
using System.IO;
using Privito.Common.Logging;
using Tools.Log4Net;

namespace Tools.Tests
{
    public class LoggingTests
    {
        [Fact]
        public void FileLogKeepsOnlyTheLevelsOfItsFilter()
        {
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "log.txt");
            Log4NetLogProvider.Reset();
            var provider = new Log4NetLogProvider(LogLevels.All);
            // Letters "ed": errors and debug, no warnings.
            provider.AddAppender(new FileLogAppender(path, new LevelsMatchFilter(LogLevels.Error | LogLevels.Debug)));
            var log = provider.GetLog("Test");

            log.Error("error line");
            log.Warn("warning line");
            log.Debug("debug line");
            // Reset comes before the read, so the logging set up here is ended before the file is
            // checked.
            Log4NetLogProvider.Reset();

            var text = File.ReadAllText(path);
            Assert.Contains("error line", text);
            Assert.Contains("debug line", text);
            Assert.DoesNotContain("warning line", text);
        }

        private class UpperRenderer : Log4NetObjectRenderer
        {
            protected override string RenderObject(object obj) => obj is Uri uri ? uri.Host.ToUpperInvariant() : null;
        }

        [Fact]
        public void ProviderLevelsAndRenderersShapeTheLines()
        {
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "log.txt");
            Log4NetLogProvider.Reset();
            // Error only, so Info is off even though the appender's filter below takes all levels.
            var provider = new Log4NetLogProvider(LogLevels.Error);
            provider.AddAppender(new FileLogAppender(path, 1, 2, new LevelsMatchFilter(LogLevels.All)));
            // Uri objects logged through this provider render through UpperRenderer as the
            // upper-cased host.
            provider.Repository.RendererMap.Put(typeof(Uri), new UpperRenderer());
            var log = provider.GetLog("Test");

            Assert.False(log.IsInfoEnabled);
            log.Info("info line");
            log.Error(new Uri("http://example.org/"));
            Log4NetLogProvider.Reset();

            var text = File.ReadAllText(path);
            Assert.DoesNotContain("info line", text);
            Assert.Contains("EXAMPLE.ORG", text);
        }
    }
}
