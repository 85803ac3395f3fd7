using NoiseVibrationHarshness.Gui.ChannelSetup;
using NoiseVibrationHarshness.VibrationSettings;

namespace NoiseVibrationHarshness
{
    /// <summary>
    /// When the recorded data is cleared after a file was loaded, the file's channel behaviour (four channels,
    /// fixed tach channel, frequency limit) is dropped so the connected device's behaviour applies again.
    /// </summary>
    internal static class ResetConfigurationBehaviour
    {
        public static void ResetConfigurationIfRequired(ChannelOptions channelOptions, IVibrationSettings vibrationSettings)
        {
            if (vibrationSettings.FileLoadingBehavior is NoFileLoadingBehaviour)
                return;

            vibrationSettings.FileLoadingBehavior = new NoFileLoadingBehaviour();
            channelOptions.ResetIsLessThanThreeChannels();
            channelOptions.ResetSensorModeList();
            channelOptions.UpdateRanges();
        }
    }
}
