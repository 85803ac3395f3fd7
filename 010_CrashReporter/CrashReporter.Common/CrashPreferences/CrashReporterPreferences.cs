using System.IO;
using System.Xml.Linq;
using Velbebex.Common.Preferences;

namespace CrashReporter.Common.CrashPreferences;

/// <summary>
/// The crash reporter's preferences, read from CrashReporter.Preferences in the user's local data folder when
/// created and written back by <see cref="SavePreferences"/>, so that a choice holds for the next run.
/// </summary>
public class CrashReporterPreferences
{
    public CrashReporterPreferences()
    {
        filePath = Path.Combine(ApplicationPaths.LocalUserData, "CrashReporter.Preferences");

        if(File.Exists(filePath) && bool.TryParse(XDocument.Load(filePath).Root?.Element(RestartAppElement)?.Value, out var restartApp))
        {
            RestartApp = restartApp;
        }
    }

    /// <summary>
    /// Whether the crashed program is started again when the user has chosen; on until the user turns it off.
    /// </summary>
    public bool RestartApp { get; set; } = true;

    public void SavePreferences()
    {
        new XDocument(new XElement(RootElement, new XElement(RestartAppElement, RestartApp))).Save(filePath);
    }

    private const string RootElement = "crashreporter.preferences";

    private const string RestartAppElement = "restartapp";

    private readonly string filePath;
}
