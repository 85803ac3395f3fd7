/*
 * Reports the channel limits for a converter whose tach input is a separate channel. One channel
 * is held back from the converter's count, and three-plus-one is never supported.
 */
using Velbebex.Devices;


namespace NoiseVibrationHarshness.Oem
{
    public class BratatraMaxChannelBehavior: IMaxChannelBehavior
    {
        private readonly IConverter _converter;

        #region Constructor
        public BratatraMaxChannelBehavior(IConverter converter)
        {
            _converter = converter;
        }
        #endregion

        public bool SupportThreePlusOne => false;

        public bool IsTachChannelSeparate => true;


        public int GetMaxNoOfChannels()
        {
            return _converter.Channel.Count- 1;
        }

    }
}
