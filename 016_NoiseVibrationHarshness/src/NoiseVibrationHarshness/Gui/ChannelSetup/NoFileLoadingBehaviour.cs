/*
 * Describes live-device behaviour: the tach channel can always be freed, there is no analyser
 * frequency limit, and setups with fewer than three channels validate the Z axis.
 */
using MelnoZa.Common.Interfaces;

namespace NoiseVibrationHarshness.Gui.ChannelSetup
{
    public class NoFileLoadingBehaviour : IFileLoadingBehaviour
    {
        public ILessThan3ChannelBehaviour LessThan3ChannelBehaviour => new ThreeChannelBehaviour();

        /// <summary>
        /// Both setters discard assigned values, so these properties always return true and null.
        /// </summary>
        public bool CanFreeUpTachChannel { get => true; set { } }

        public int? AnalyserFrequencyLimit { get => null; set { } }
    }
}
