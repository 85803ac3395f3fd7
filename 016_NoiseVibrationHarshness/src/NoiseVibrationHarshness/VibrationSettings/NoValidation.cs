/*
 * Channel validator that accepts every channel letter. DisplayChannel uses it to list all
 * vibration channels.
 */
using MelnoZa.Common;
using MelnoZa.Common.Interfaces;

namespace NoiseVibrationHarshness.VibrationSettings
{
    public class NoValidation : IValidation
    {
        public bool IsValidChannel(char c)
        {
            return true;
        }
    }
}
