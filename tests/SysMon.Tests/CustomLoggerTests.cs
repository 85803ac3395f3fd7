/*
 * Checks both output formats of CustomLogger by running one fixed sequence of log calls in a
 * separate AppDomain. That domain's configuration file sets LogsFormat and LogsFolderLocation. A
 * fresh domain per run gives the logger its own static state and its own appSettings, so the two
 * tests never see each other's format or folder. The XML test expects an ApplicationLog element
 * with one child per entry, in call order. The text test expects one semicolon-separated line per
 * entry.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using SysMon;
using SysMon.AppInfo;
using Velbebex.Common;
using Xunit;

namespace SysMon.Tests
{
    public class CustomLoggerTests
    {
        /// <summary>
        /// Expected in the log as the Oem Id, and in the text format also as the Install Id.
        /// </summary>
        private const string OemGuid = "6f1c2a9e-0000-4000-8000-000000000013";

        /// <summary>
        /// Runs the program's log job (MainForm: CreateAppLogs at start, a device opened and
        /// closed, SaveAppLogs at shut-down) in an AppDomain whose configuration file gives
        /// LogsFormat and LogsFolderLocation, as MelnoZa.exe.config does; returns the log files
        /// written.
        /// </summary>
        private static string[] RunLogJob(string logsFormat)
        {
            // A unique folder per run, so Directory.GetFiles finds only this run's log.
            var folder = Path.Combine(Path.GetTempPath(), "sysmon-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            var configuration = Path.Combine(folder, "test.config");
            new XDocument(new XElement("configuration",
                new XElement("appSettings",
                    new XElement("add", new XAttribute("key", "LogsFormat"), new XAttribute("value", logsFormat)),
                    new XElement("add", new XAttribute("key", "LogsFolderLocation"), new XAttribute("value", folder))))).Save(configuration);

            // The child domain loads from the test's own base directory, so it finds the same
            // assemblies, but it reads its settings from the file just written.
            var domain = AppDomain.CreateDomain("log job", null, new AppDomainSetup
            {
                ApplicationBase = AppDomain.CurrentDomain.BaseDirectory,
                ConfigurationFile = configuration,
            });
            try
            {
                // DoCallBack runs LogJob inside the child domain. LogJob is static, so no object
                // from this domain has to cross over.
                domain.DoCallBack(LogJob);
            }
            finally
            {
                // Unloading in finally discards the domain and its logger state even when LogJob
                // throws.
                AppDomain.Unload(domain);
            }
            return Directory.GetFiles(folder, "appLog_*");
        }

        private static void LogJob()
        {
            // Static state set in the test's domain does not reach this one, so AppResources is
            // initialised again here.
            AppResources.Initialise("SysMon.Tests", null);
            // CreateAppLogs yields ApplicationStarted and SaveAppLogs yields ApplicationClosed, so
            // four entries result, with the two device entries between them.
            CustomLogger.CreateAppLogs();
            // The serial contains ';', the field separator of the text format.
            CustomLogger.Log(new DeviceOpenedLogEntry("4425", "AB123;0001", "2.1.0.0"));
            CustomLogger.Log(new DeviceClosedLogEntry());
            CustomLogger.SaveAppLogs();
        }

        [Fact]
        public void TheApplicationLogIsWrittenAsXml()
        {
            var file = Assert.Single(RunLogJob("xml"));
            Assert.EndsWith(".xml", file);

            var root = XDocument.Load(file).Root;

            Assert.Equal("ApplicationLog", root.Name.LocalName);
            Assert.Equal(new[] { "ApplicationStarted", "DeviceOpened", "DeviceClosed", "ApplicationClosed" },
                         root.Elements().Select(e => e.Name.LocalName));
            Assert.Contains("Oem Id - " + OemGuid, root.Element("ApplicationStarted").Value);
            var deviceOpened = root.Element("DeviceOpened");
            Assert.Contains("Device Model Number - 4425", deviceOpened.Value);
            Assert.Contains("Device Serial Number - AB123;0001", deviceOpened.Value);
            Assert.NotNull(deviceOpened.Attribute("timestamp"));
        }

        [Fact]
        public void TheApplicationLogIsWrittenAsSysMonText()
        {
            var file = Assert.Single(RunLogJob("sysmon"));
            Assert.EndsWith(".sysmon.txt", file);

            // Splitting on CRLF with RemoveEmptyEntries drops the empty piece after the final line
            // break.
            var lines = File.ReadAllText(file).Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);

            Assert.Equal(4, lines.Length);
            // Every line starts with the 1.2; prefix, and each entry name follows the Running
            // field.
            Assert.All(lines, line => Assert.StartsWith("1.2;", line));
            Assert.Contains(";Running;ApplicationStarted;Application Version;", lines[0]);
            Assert.EndsWith(";Oem Id;" + OemGuid + ";Install Id;" + OemGuid, lines[0]);
            // The separator inside a value is replaced, so the serial cannot add a field.
            Assert.EndsWith(";Running;DeviceOpened;Device Model Number;4425;Device Serial Number;AB123|0001;Driver Version;2.1.0.0", lines[1]);
            Assert.EndsWith(";Running;DeviceClosed", lines[2]);
            Assert.EndsWith(";Running;ApplicationClosed", lines[3]);
        }
    }
}
