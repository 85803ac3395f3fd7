/*
 * Reports the channel limits for a converter that shares its channels with the tach input.
 * Three-plus-one depends on the converter's channel count.
 */
using NoiseVibrationHarshness.Tach;
using Velbebex.Devices;

namespace NoiseVibrationHarshness.Oem
{
    public class StandardMaxChannelBehavior: IMaxChannelBehavior
    {
        private IConverter _converter;
        private TachInputTypes _tachInputType;

        #region Constructor
        public StandardMaxChannelBehavior(IConverter converter,TachInputTypes tachInputType)
        {
            _converter = converter;
            _tachInputType = tachInputType;
        }
        #endregion

        public bool SupportThreePlusOne => !_converter.IsLessThanThreeChannels;

       public bool IsTachChannelSeparate => false;

        public int GetMaxNoOfChannels()
        {
            int maxCount = _converter.Channel.Count;
            // For example, four converter channels with a square tach leave three; any other tach
            // type keeps all four.
            if (_tachInputType == TachInputTypes.Square)
                maxCount--;
            return maxCount;
        }
    }
}
