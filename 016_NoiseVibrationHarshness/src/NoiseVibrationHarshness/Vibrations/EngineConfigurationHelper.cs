/*
 * Maps the EngineConfiguration enum to localized resource strings and to list positions. The
 * resource mapping is built once and serves both GetEngineConfigurations and FindKey, so a string
 * taken from the first can be turned back into an enum value by the second. The index converters
 * follow the same order as that array (straight 0, V 1, flat 2), which keeps a selected position
 * and the enum in step. GetLocalizedString reads separate named resources and does not use the
 * mapping.
 */
using System;
using NoiseVibrationHarshness.Properties;
using Velbebex.Common;

namespace NoiseVibrationHarshness.Vibrations
{
    public static class EngineConfigurationHelper
    {
        /// <summary>
        /// Static readonly, so the mapping is built once when the class is first used and is shared
        /// by every lookup.
        /// </summary>
        private static readonly EnumToResourceString resourceMapping = EnumToResourceString.AutoGenerate(Resources.Manager,
            typeof(EngineConfiguration));

        public static object[] GetEngineConfigurations()
        {
            // This order must match both index converters below. Reordering one without the others
            // makes a selected position map to the wrong configuration.
            return new[]
            {
                resourceMapping.GetResource(EngineConfiguration.Stright),
                resourceMapping.GetResource(EngineConfiguration.VConfiguration),
                resourceMapping.GetResource(EngineConfiguration.Flat),
            };
        }

        public static EngineConfiguration FindKey(string resourceString)
        {
            return (EngineConfiguration)resourceMapping.FindKey(resourceString);
        }

        public static EngineConfiguration ConvertSelectedIndexToEc(int selectedIndex)
        {
            switch (selectedIndex)
            {
                case 0:
                    return EngineConfiguration.Stright;
                case 1:
                    return EngineConfiguration.VConfiguration;
                case 2:
                    return EngineConfiguration.Flat;
                default:
                    // Any index outside 0 to 2, including -1, throws a plain Exception that names
                    // the index.
                    throw new Exception(
                        string.Format("No engine configuration found for the index: {0}", selectedIndex));
            }
        }

        public static int ConvertEcToSelectedIndex(EngineConfiguration ec)
        {
            switch (ec)
            {
                case EngineConfiguration.Stright:
                    return 0;
                case EngineConfiguration.VConfiguration:
                    return 1;
                case EngineConfiguration.Flat:
                    return 2;
                default:
                    // Any enum value other than the three listed throws instead of returning a
                    // position.
                    throw new Exception(string.Format("The engine configuration {0} could not be translated into an index",
                        ec));
            }
        }

        /// <summary>
        /// Unlike the index converters, a value that is not listed does not throw; it falls back to
        /// the "none" resource.
        /// </summary>
        public static string GetLocalizedString(this EngineConfiguration engineConfiguration)
        {
            switch (engineConfiguration)
            {
                case EngineConfiguration.Stright:
                    return Resources.EngineConfigurationStraight;
                case EngineConfiguration.VConfiguration:
                    return Resources.EngineConfigurationVConfiguration;
                case EngineConfiguration.Flat:
                    return Resources.EngineConfigurationFlat;
                default:
                    return Resources.EngineConfigurationNone;
            }
        }
    }
}
