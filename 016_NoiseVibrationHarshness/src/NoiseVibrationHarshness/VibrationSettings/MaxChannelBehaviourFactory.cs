using NoiseVibrationHarshness.Oem;
using NoiseVibrationHarshness.Tach;
using Velbebex.Devices;

namespace NoiseVibrationHarshness.VibrationSettings
{
    /// <summary>
    /// Product variant "02" gets BratatraMaxChannelBehavior. Every other variant gets the standard
    /// behaviour, which also takes the RPM input type.
    /// </summary>
    public static class MaxChannelBehaviourFactory
    {
        public static IMaxChannelBehavior CreateDevice(IConverter converter,TachInputTypes rpmInputType)
        {
            IMaxChannelBehavior behaviour;

            if (converter.Information.ProductVariant == "02")
            {
                behaviour = new BratatraMaxChannelBehavior(converter);
            }
            else
            { 
                behaviour = new StandardMaxChannelBehavior(converter, rpmInputType);
            }

            return behaviour;
        }
    }
}
