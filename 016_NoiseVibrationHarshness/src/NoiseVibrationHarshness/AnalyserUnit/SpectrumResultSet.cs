/*
 * Immutable record of one spectrum together with the RPM, road speed in miles per hour and gear it
 * was taken at. The values are set once in the constructor and are only read after that.
 */
using BrivaVik.Signals;

namespace NoiseVibrationHarshness.AnalyserUnit
{
    public class SpectrumResultSet
    {
        private readonly SignalF m_Spectrum;
        private readonly double m_RPM;
        private readonly double m_RoadSpeedInMph;
        private readonly int m_Gear;

        public SpectrumResultSet(SignalF spectrum, double rpm, double roadSpeedInMph, int gear)
        {
            m_Spectrum = spectrum;
            m_Gear = gear;
            m_RoadSpeedInMph = roadSpeedInMph;
            m_RPM = rpm;
        }

        public SignalF Spectrum => m_Spectrum;

        public double RPM => m_RPM;

        public double RoadSpeedInMph => m_RoadSpeedInMph;

        public int Gear => m_Gear;
    }
}
