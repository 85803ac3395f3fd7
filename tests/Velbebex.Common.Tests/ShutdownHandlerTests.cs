/*
 * Runs an application delegate that throws inside ShutdownHandler, then checks the order of the
 * handler's steps and the zip report it produces. A second test checks the report when a listed
 * file does not exist. A recording subclass of BaseExceptionReporter notes when Run starts, then
 * lets the base class build the report.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Velbebex.ErrorReporting;
using Xunit;

namespace Velbebex.Common.Tests
{
    public class ShutdownHandlerTests
    {
        private class RecordingReporter : BaseExceptionReporter
        {
            /// <summary>
            /// The test sets this to the shared step list, so the reporter's entry lands between
            /// the handler's callbacks.
            /// </summary>
            public List<string> Steps;

            public override void Run()
            {
                Steps.Add("report");
                base.Run();
            }
        }

        [Fact]
        public void AnExceptionFromTheApplicationIsLoggedReportedWithItsFilesAndTheApplicationClosed()
        {
            var steps = new List<string>();
            var reporter = new RecordingReporter { Steps = steps };
            var logFile = Path.GetTempFileName();
            File.WriteAllText(logFile, "plug-in log");
            Exception logged = null;

            // The handler takes the reporter, the application, a step that adds files, a close
            // step and a logger. The files step adds the log under the archive name plugin.log.
            using (var handler = new ShutdownHandler(
                reporter,
                () => throw new InvalidOperationException("application failed"),
                () => { steps.Add("files"); reporter.Files.Add(logFile, "plugin.log"); },
                () => steps.Add("close"),
                ex => { steps.Add("log"); logged = ex; }))
            {
                handler.RunApplication(null);
            }

            // Files are added first, the exception is logged before reporting, and the application
            // is closed last.
            Assert.Equal(new[] { "files", "log", "report", "close" }, steps);
            Assert.IsType<InvalidOperationException>(logged);
            using (var zip = new ZipArchive(new MemoryStream(reporter.OutputFile.ToArray())))
            {
                // Added files come before the readme, and the readme carries the exception's
                // message.
                Assert.Equal(new[] { "plugin.log", BaseExceptionReporter.ReadmeFileName }, zip.Entries.Select(e => e.FullName).ToArray());
                using (var readme = new StreamReader(zip.GetEntry(BaseExceptionReporter.ReadmeFileName).Open()))
                    Assert.Contains("application failed", readme.ReadToEnd());
                using (var log = new StreamReader(zip.GetEntry("plugin.log").Open()))
                    Assert.Equal("plug-in log", log.ReadToEnd());
            }
        }

        [Fact]
        public void AMissingReportFileIsNamedInTheReadmeInstead()
        {
            // With no handler, the reporter is given the exception directly and run on its own.
            var reporter = new BaseExceptionReporter { Exception = new Exception("x") };
            // A path under a fresh GUID name does not exist.
            reporter.Files.Add(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".log"));

            reporter.Run();

            using (var zip = new ZipArchive(new MemoryStream(reporter.OutputFile.ToArray())))
            {
                // The missing file gets no entry; the readme alone notes that it was not included.
                Assert.Single(zip.Entries);
                using (var readme = new StreamReader(zip.Entries[0].Open()))
                    Assert.Contains("not included", readme.ReadToEnd());
            }
        }
    }
}
