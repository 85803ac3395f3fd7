using NoiseVibrationHarshness.VibrationSettings;

namespace NoiseVibrationHarshness
{
    /// <summary>
    /// This class is needed to create the InterfaceManager World
    /// </summary>
    public class InterfaceManagerCreator
    {
        /// <summary>
        /// This method must be created to create the InterfaceManager world
        /// </summary>
        /// <param name="aVibrationSettings">NVHSettings instance</param>
        public static IInterfaceManager CreateInterfaceManager( IVibrationSettings aVibrationSettings )
        {
            // This uses the settings-only constructor, so the manager has no view, channel options
            // or signal history attached.
            return new InterfaceManager( aVibrationSettings );
        }
    }
}
