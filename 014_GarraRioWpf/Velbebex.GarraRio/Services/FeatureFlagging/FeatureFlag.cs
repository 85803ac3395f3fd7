using System;
using System.Configuration;
using Velbebex.Common;

namespace Velbebex.Services.FeatureFlagging
{
    /// <summary>
    /// Switches read from the program's configuration file (appSettings, one key a flag).
    /// </summary>
    public static class FeatureFlag
    {
        /// <summary>
        /// The flag of the extended vehicle details (the VCDS variant).
        /// </summary>
        public const string ExtendedVehicleDetails = "ExtendedVehicleDetails";

        private static Func<string, string> _provider = name => null;

        /// <summary>
        /// Reads the flags from the configuration file's appSettings from now on.
        /// </summary>
        public static void RegisterAppConfigFeaturesFlagProvider()
        {
            _provider = name => ConfigurationManager.AppSettings[name];
        }

        /// <summary>
        /// The flag's value; empty when it is not set.
        /// </summary>
        public static string GetValue(string name) => _provider(name) ?? string.Empty;

        /// <summary>
        /// Whether the flag is set to true; <paramref name="defaultValue"/> when it is not set or not a bool.
        /// </summary>
        public static bool IsEnabled(string name, bool defaultValue) => bool.TryParse(GetValue(name), out bool value) ? value : defaultValue;
    }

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
}
