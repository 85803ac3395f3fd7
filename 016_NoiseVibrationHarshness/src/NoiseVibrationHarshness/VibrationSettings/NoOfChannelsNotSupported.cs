/*
 * Exception whose message reports the requested and supported channel counts. For example, 8 and 4
 * give "8 no of channels not available on a device containing 4 channels".
 */
using System;

namespace NoiseVibrationHarshness.VibrationSettings
{
    public class NoOfChannelsNotSupported : Exception
    {
        public NoOfChannelsNotSupported(int noOfRequestedChannels, int supportedNoOfChannels)
            : base(string.Format("{0} no of channels not available on a device containing {1} channels",
                noOfRequestedChannels,
                supportedNoOfChannels))
        {
        }
    }
}
