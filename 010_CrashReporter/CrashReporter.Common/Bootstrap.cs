using Velbebex.Common;

namespace CrashReporter.Common;

/// <summary>
/// Start-up of the crash reporter.
/// </summary>
public static class Bootstrap
{
    /// <summary>
    /// Makes the program's resources ready before anything reads them, as MelnoZa.exe does at its start: an OEM
    /// resource assembly beside the program (PDOem*.dll) may give the application's name, which names the folder
    /// under the user's local data where the preferences are kept.
    /// </summary>
    public static void InitialiseResources()
    {
        AppResources.Initialise("CrashReporter", "PDOem*.dll");
    }
}
