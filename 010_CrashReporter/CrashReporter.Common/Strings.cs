namespace CrashReporter.Common;

/// <summary>
/// Names of the crash reporter's resources (Properties/Resources.resx), read through
/// <see cref="CrashReporterResourceManager"/>.
/// </summary>
public static class Strings
{
    /// <summary>Base name of the resources in this assembly.</summary>
    public const string ResourceName = "CrashReporter.Common.Properties.Resources";

    /// <summary>The window's title and its first, bold line.</summary>
    public const string ApplicationCrashed = "ApplicationCrashed";

    public const string ApplicationCrashedReport = "ApplicationCrashedReport";

    /// <summary>The text of the restart check box.</summary>
    public const string ResetApplication = "ResetApplication";

    public const string DontSendButton = "DontSendButton";

    public const string SendButton = "SendButton";

    public const string HyperlinkMessage = "HyperlinkMessage";

    /// <summary>The link that shows the report.</summary>
    public const string HyperlinkButton = "HyperlinkButton";

    /// <summary>The report's format: the crashed text, the exit code and its hexadecimal form, the time, the system and the runtime.</summary>
    public const string Report = "Report";

    /// <summary>The text shown when no report can be made from the exit code.</summary>
    public const string ReportFallback = "ReportFallback";
}
