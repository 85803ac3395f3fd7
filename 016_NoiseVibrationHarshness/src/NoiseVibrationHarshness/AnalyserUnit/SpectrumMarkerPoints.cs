/*
 * Immutable pairing of a Vibration with a frequency, used to place a marker on a spectrum. TagId
 * reads the vibration's Tag, so the key must not be null.
 */
using NoiseVibrationHarshness.Vibrations;

namespace NoiseVibrationHarshness.AnalyserUnit
{
    public readonly struct SpectrumMarkerPoints
    {
        private readonly Vibration m_Key;
        private readonly float m_Frequency;

        public SpectrumMarkerPoints(Vibration key, float frequency)
        {
            m_Key = key;
            m_Frequency = frequency;
        }

        public Vibration Key => m_Key;

        public float Frequency => m_Frequency;

        public string TagId => Key.Tag;
    }
}
