namespace Velbebex.Common.Types.Oem
{
    /// <summary>
    /// The features the program's edition (its application resources, with the OEM's overrides) supports.
    /// </summary>
    public static class AppFeatures
    {
        /// <summary>
        /// The feature that warns before unsaved data is lost.
        /// </summary>
        public const string DataWillBeLostWarningFeatureName = "DataWillBeLostWarning";

        /// <summary>
        /// Whether the edition supports <paramref name="name"/>; <paramref name="defaultValue"/> when it does not say.
        /// </summary>
        public static bool FeatureSupported(string name, bool defaultValue) =>
            bool.TryParse(AppResources.GetString(name, true, false), out bool value) ? value : defaultValue;
    }

    /// <summary>
    /// Whether the program runs as its automotive edition (the edition's "AutomotiveMode" feature).
    /// </summary>
    public static class AutomotiveModeManager
    {
        public const string AutomotiveModeFeatureName = "AutomotiveMode";

        public static bool IsAutomotive => AppFeatures.FeatureSupported(AutomotiveModeFeatureName, false);
    }
}
