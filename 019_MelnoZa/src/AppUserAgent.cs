/*
 * Supplies the shared user-agent base with this application's identity: a display name read from
 * resources, the version of the running assembly, a fixed device value, and a preferences file
 * path that falls back to a file under the local user data folder.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

using Velbebex.Common;
using Velbebex.WebServices;
using Velbebex.Common.Preferences;

class AppUserAgent : UserAgentHelper<AppUserAgent>
{
    #region Fields (1)

    private string _preferencesFilename;

    #endregion Fields

    #region Constructors (1)

    private AppUserAgent() { }

    #endregion Constructors

    #region Properties (1)

    public string PreferencesPath
    {
        get
        {
            // A null or empty value falls back to the default path on the next read, including
            // after assigning null or empty through the setter.
            if (string.IsNullOrEmpty(_preferencesFilename))
            {
                _preferencesFilename = Path.Combine(ApplicationPaths.LocalUserData, "MelnoZa.Preferences");
            }

            return _preferencesFilename;
        }
        set
        {
            _preferencesFilename = value;
        }
    }

    #endregion Properties

    #region Methods (2)

    public override string AppName()
    {
        return AppResources.GetString("ApplicationName", false, true);
    }

    #endregion Methods

    public override Version AppVersion()
    {
        return Assembly.GetExecutingAssembly().GetName().Version;
    }

    protected override int LoadDeviceInt()
    {
        return -1;
    }
}
