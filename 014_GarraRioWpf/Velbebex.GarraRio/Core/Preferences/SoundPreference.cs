namespace GarraRio.Core.Preferences.SystemPreferences.UserPreferences.Options.Sound
{
    /// <summary>
    /// The sounds the user can choose for a sound: the program's beep, or a sound file of their own.
    /// </summary>
    public enum SoundPreference
    {
        Beep,
        CustomFile
    }
}
