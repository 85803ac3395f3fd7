using System;
using System.Globalization;
using System.IO;

namespace CrashReporter.Common;

/// <summary>
/// The crash report: what is known of a crash from the crashed program's exit code, and where the report is kept.
/// Nothing leaves this machine: a report the user chose to send waits in the send folder.
/// </summary>
public static class ReportBuilder
{
    /// <summary>
    /// The report for <paramref name="exitCode"/> in the resources' language; empty when the exit code is missing
    /// or not a number, and then <paramref name="fallback"/> is the text to show instead.
    /// </summary>
    public static string BuildReport(string exitCode, CrashReporterResourceManager resourceManager, out string fallback)
    {
        fallback = (string)resourceManager.GetLocalisedObject(Strings.ReportFallback)!;

        if(!long.TryParse(exitCode, NumberStyles.Integer, CultureInfo.InvariantCulture, out var code))
        {
            return string.Empty;
        }

        // Windows exit codes are 32-bit values, given signed or unsigned; the hexadecimal form reads the same for both.
        return string.Format(CultureInfo.InvariantCulture, (string)resourceManager.GetLocalisedObject(Strings.Report)!,
            resourceManager.GetLocalisedObject(Strings.ApplicationCrashed), code, unchecked((uint)code),
            DateTime.UtcNow, Environment.OSVersion, Environment.Version);
    }

    /// <summary>
    /// Keeps the report for <paramref name="exitCode"/>, in the neutral language, as a file in
    /// <paramref name="allReportsPath"/>, and a copy in <paramref name="sendCrashReportPath"/> when the user chose
    /// to send it. The folders are made when missing.
    /// </summary>
    public static void HandleReport(string exitCode, string sendCrashReportPath, string allReportsPath, bool sendReport)
    {
        var report = BuildReport(exitCode, new(CultureInfo.InvariantCulture, Strings.ResourceName), out var fallback);
        var fileName = string.Format(CultureInfo.InvariantCulture, "CrashReport_{0:yyyy-MM-dd_HHmmss-fff}.txt", DateTime.Now);
        var reportPath = Path.Combine(allReportsPath, fileName);

        Directory.CreateDirectory(allReportsPath);
        File.WriteAllText(reportPath, string.IsNullOrEmpty(report) ? fallback : report);

        if(sendReport)
        {
            Directory.CreateDirectory(sendCrashReportPath);
            File.Copy(reportPath, Path.Combine(sendCrashReportPath, fileName));
        }
    }
}
