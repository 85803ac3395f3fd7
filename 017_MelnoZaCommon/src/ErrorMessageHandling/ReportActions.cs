using System;

namespace MelnoZa.Common.ErrorMessageHandling
{
    /// <summary>
    /// Each member is a distinct bit, so actions combine with |. For example, ShowMessageBox |
    /// WriteToTracer is 3.
    /// </summary>
    [Flags]
    public enum ReportActions
    {
        ShowMessageBox = 0x0001,
        WriteToTracer = 0x0002,
        ReportOnCommandLine = 0x0004,

        ThrowException = 0x0008,

        // Then these complex options, layered by default below...

        ExitApplication = 0x0010,
        ExitApplicationIfGuiErrorDisplayIsSuppressed = 0x0020,

        Auto = 0x0040,

        // The names the host uses for the same actions.
        ShowErrorMessageMsgBox = ShowMessageBox,
        WriteToLogFile = WriteToTracer,
        // Reporting to the user ends a run without a GUI (a command-line conversion), with the
        // exit code given.
        ReportToUser = Auto | ExitApplicationIfGuiErrorDisplayIsSuppressed,
    }
}
