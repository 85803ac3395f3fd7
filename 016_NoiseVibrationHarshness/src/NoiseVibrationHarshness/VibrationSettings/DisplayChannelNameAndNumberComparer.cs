/*
 * Treats two DisplayChannel objects as equal when letter, number and enabled flag all match. Two
 * nulls are equal and one null is not. The hash XORs the three field hashes, so equal channels
 * hash alike and null hashes to 0.
 */
using System.Collections.Generic;

namespace NoiseVibrationHarshness.VibrationSettings
{
    public class DisplayChannelNameAndNumberComparer : IEqualityComparer<DisplayChannel>
    {
        public bool Equals(DisplayChannel x, DisplayChannel y)
        {
            if (ReferenceEquals(x, y))
                return true;
            if (x == null || y == null)
                return false;
            return x.ChannelName == y.ChannelName && x.ChannelNum == y.ChannelNum && x.Enabled == y.Enabled;
        }

        public int GetHashCode(DisplayChannel obj)
        {
            if (obj == null)
                return 0;
            var hashChannelName = obj.ChannelName.GetHashCode();
            var hashChannelNum = obj.ChannelNum.GetHashCode();
            var hashEnabled = obj.Enabled.GetHashCode();
            return hashChannelName ^ hashChannelNum ^ hashEnabled;
        }
    }
}
