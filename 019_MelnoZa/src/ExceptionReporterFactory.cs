/*
 * Builds the exception reporter from configuration. A non-empty ExceptionsPath app setting selects
 * DefaultExceptionReporter with that path. A null or empty setting selects the dialog-driven
 * MelnozaExceptionReporter, initialized with the app name and user agent.
 */
using System.Configuration;
using MelnoZa.ExceptionReporting;
using Velbebex.ErrorReporting;
using Velbebex.WebServices;

static class ExceptionReporterFactory
{
    public static IExceptionReporter Create()
    {
        string baseExceptionsPath = ConfigurationManager.AppSettings["ExceptionsPath"];
        IExceptionReporter result;
        if (!string.IsNullOrEmpty(baseExceptionsPath))
        {
            result = new DefaultExceptionReporter(baseExceptionsPath, false, null);
        }
        else
        {
            result = CreateMelnoZaExceptionReporter();
        }
        // Both branches register the preferences file in Files, with a null value, so it goes with
        // every report.
        result.Files.Add(
            UserAgentHelper<AppUserAgent>.Instance.PreferencesPath, null);
        return result;
    }
    private static MelnoZa.ExceptionReporting.MelnozaExceptionReporter CreateMelnoZaExceptionReporter()
    {
        MelnozaExceptionReporter melnozaExceptionReporter = new MelnozaExceptionReporter();
        melnozaExceptionReporter.Initialize(
            UserAgentHelper<AppUserAgent>.Instance.AppName(), UserAgentHelper<AppUserAgent>.Instance.UserAgent);
        return melnozaExceptionReporter;
    }
}
