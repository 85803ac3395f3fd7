using MelnoZa.Common.Interfaces;

namespace NoiseVibrationHarshness.Gui.ChannelSetup
{
    /// <summary>
    ///     Behaviour that would be expected if we were loading from a file. Can't reconfigure the tach,
    ///     reverts to four channel mode, and the Z is not validated
    /// </summary>
    public class FileLoadingBehaviour : IFileLoadingBehaviour
    {
        public FileLoadingBehaviour()
        {
            // When loading from a file the tach channel is locked, though the setter can still
            // change it.
            CanFreeUpTachChannel = false;
        }

        /// <summary>
        /// A new FourChannelBehaviour is returned on every read, so the Z axis is not validated and
        /// the device reverts to four channels.
        /// </summary>
        public ILessThan3ChannelBehaviour LessThan3ChannelBehaviour => new FourChannelBehaviour();

        public bool CanFreeUpTachChannel { get; set; }

        public int? AnalyserFrequencyLimit { get; set; }
    }
}
