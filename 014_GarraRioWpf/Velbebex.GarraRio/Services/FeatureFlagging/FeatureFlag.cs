using System;
using System.Configuration;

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
    /// Names of the features the views ask about.
    /// </summary>
    public static class STRINGS
    {
        /// <summary>
        /// The test-condition fields of the vehicle details.
        /// </summary>
        public const string TEST_CONDITION = "TestCondition";
    }
}
