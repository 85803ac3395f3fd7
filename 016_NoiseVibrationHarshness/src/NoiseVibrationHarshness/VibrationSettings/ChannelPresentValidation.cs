/*
 * Accepts a channel letter only when a converter is attached and the channel configuration maps
 * the letter to an index below the converter's channel count.
 */
using System;
using MelnoZa.Common;
using MelnoZa.Common.Interfaces;

namespace NoiseVibrationHarshness.VibrationSettings
{
    public class ChannelPresentValidation : IValidation
    {
        private IVibrationSettings vibrationSettings;
        private IVibrationSettings VibrationSettings
        {
            get { return vibrationSettings; }
            set { vibrationSettings = value; }
        }

        public ChannelPresentValidation(IVibrationSettings vibrationSettings)
        {
            VibrationSettings = vibrationSettings;
        }

        public bool IsValidChannel(char c)
        {
            var index = VibrationSettings.ChannelConfig.GetChannelIndex(c);
            // The null check comes first, so Converter.Channel is read only when a converter
            // exists.
            return VibrationSettings.Converter != null && index < VibrationSettings.Converter.Channel.Count;
        }
    }
}
