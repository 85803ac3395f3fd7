using System.Reflection;
using Velbebex.Common;
using Velbebex.Services.FeatureFlagging;
using EngineeringNumber = Velbebex.Common.Types.Engineering.EngineeringNumber;

namespace Velbebex.Services.Helpers
{
    /// <summary>
    /// What the splash screen shows beside its image.
    /// </summary>
    public static class SplashScreenHelper
    {
        /// <summary>Whether the splash shows the program's version.</summary>
        public static bool ShowVersion => true;

        /// <summary>The program's version, e.g. "1.0.0.0".</summary>
        public static string VersionNumber => (Assembly.GetEntryAssembly() ?? typeof(SplashScreenHelper).Assembly).GetName().Version.ToString();
    }

    /// <summary>
    /// Numbers of samples as the toolbars show them.
    /// </summary>
    public static class SamplesHelper
    {
        private static readonly EngineeringUnit Samples = new EngineeringUnit("S", "Samples", true);

        /// <summary>
        /// <paramref name="samples"/> to <paramref name="significantFigures"/> significant figures with the
        /// prefix that suits it, e.g. 100000 to 3 figures as "100 kS".
        /// </summary>
        public static string GetSamplesString(int samples, int significantFigures) =>
            new EngineeringNumber(samples, Samples).ToString(significantFigures, true, false);
    }

    /// <summary>
    /// The guided tests' feature.
    /// </summary>
    public static class GuidedTestsFeatureHelper
    {
        /// <summary>Whether the guided tests' tool can be used: an edition feature, on unless the edition says not.</summary>
        public static bool ToolboxEnabled => AppFeatures.FeatureSupported("GuidedTests", true);
    }
}
