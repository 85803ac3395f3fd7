/*
 * These tests run the crash reporter's report building, report filing and saved preferences
 * against a private temporary folder. The constructor creates the folder, points XDG_DATA_HOME at
 * it and only then initialises resources. Dispose restores the previous variable and deletes the
 * folder, so every test starts with no reports or preferences.
 */
using System;
using System.Globalization;
using System.IO;
using CrashReporter.Common;
using CrashReporter.Common.CrashPreferences;
using Xunit;

namespace CrashReporter.Tests
{
    /// <summary>
    /// The crash reporter's jobs through its WPF-free part, called as MainWindow calls it after App.OnStartup has run
    /// Bootstrap.InitialiseResources (the windows themselves need WPF, which Mono lacks). The user's local data folder
    /// is a folder of the test's own (XDG_DATA_HOME under Mono).
    /// </summary>
    public class CrashReporterJobTests : IDisposable
    {
        /// <summary>
        /// Each instance gets a unique folder, and xUnit makes one instance per test.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "crashreporter-tests-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Kept so Dispose can restore the variable, even when it was unset and this is null.
        /// </summary>
        private readonly string oldDataHome = Environment.GetEnvironmentVariable("XDG_DATA_HOME");

        public CrashReporterJobTests()
        {
            Directory.CreateDirectory(folder);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", folder);
            Bootstrap.InitialiseResources();
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", oldDataHome);
            Directory.Delete(folder, true);
        }

        [Fact]
        public void TheReportIsBuiltFromTheExitCode_OrIsEmptyWithTheFallbackText()
        {
            // "view the report": MainWindow's resource manager for the culture argument, then BuildReport.
            var resourceManager = new CrashReporterResourceManager(CultureInfo.GetCultureInfo("de-DE"), Strings.ResourceName);

            // −1073741819 and 3221225477 are the same 32 bits read as signed and as unsigned, so
            // both reports show 0xC0000005. The fallback out value holds the text for an exit code
            // that is missing or not a number, and an empty exit code gives an empty report.
            var report = ReportBuilder.BuildReport("-1073741819", resourceManager, out var fallback);

            Assert.StartsWith("The application has stopped working", report);
            Assert.Contains("Exit code: -1073741819 (0xC0000005)", report);
            Assert.Contains("Exit code: 3221225477 (0xC0000005)", ReportBuilder.BuildReport("3221225477", resourceManager, out _));
            Assert.Contains("exit code is missing or is not a number", fallback);
            Assert.Equal(string.Empty, ReportBuilder.BuildReport("", resourceManager, out _));
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void SendAndDontSend_KeepTheReport_AndOnlySendPutsACopyInTheSendFolder(bool sendReport)
        {
            var allReports = Path.Combine(folder, "CrashReports");
            var toSend = Path.Combine(folder, "CrashReportsToSend");

            // The report always goes into allReports; toSend gets a copy only when sendReport is
            // true.
            ReportBuilder.HandleReport("-1073741819", toSend, allReports, sendReport);

            // Exactly one file must match CrashReport_*.txt.
            var kept = Assert.Single(Directory.GetFiles(allReports, "CrashReport_*.txt"));
            Assert.Contains("Exit code: -1073741819 (0xC0000005)", File.ReadAllText(kept));
            if(sendReport)
            {
                // The sent copy has the same file name and the same text as the kept report.
                Assert.Equal(File.ReadAllText(kept), File.ReadAllText(Path.Combine(toSend, Path.GetFileName(kept))));
            }
            else
            {
                // When not sending, the send folder is not even created.
                Assert.False(Directory.Exists(toSend));
            }
        }

        [Fact]
        public void TheRestartChoiceIsKeptForTheNextRun()
        {
            var preferences = new CrashReporterPreferences();
            Assert.True(preferences.RestartApp);

            preferences.RestartApp = false;
            preferences.SavePreferences();

            // A fresh instance reads back the saved false value, so the choice persists across
            // runs.
            Assert.False(new CrashReporterPreferences().RestartApp);
            // The one preferences file is found under the test folder, which places it under
            // XDG_DATA_HOME.
            Assert.Single(Directory.GetFiles(folder, "CrashReporter.Preferences", SearchOption.AllDirectories));
        }
    }
}
