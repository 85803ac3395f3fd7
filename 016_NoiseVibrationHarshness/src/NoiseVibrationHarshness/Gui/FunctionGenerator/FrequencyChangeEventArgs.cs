using System;

namespace NoiseVibrationHarshness.Gui.FunctionGenerator
{
    /// <summary>
    /// The frequency the function generator now plays, and whether it lies outside the range it can play.
    /// </summary>
    public class FrequencyChangeEventArgs : EventArgs
    {
        public FrequencyChangeEventArgs(float newFrequency, bool frequencyIsOutOfRange)
        {
            NewFrequency = newFrequency;
            FrequencyIsOutOfRange = frequencyIsOutOfRange;
        }

        public float NewFrequency { get; }

        public bool FrequencyIsOutOfRange { get; }
    }
}
