/*
 * Converts sensor voltages to the display unit. Microphone input goes to pascals or to weighted dB
 * SPL, and accelerometer input goes to g and then to the requested acceleration unit. Separate
 * methods handle a single time-domain value, a single frequency-domain value and a whole signal.
 * Both frequency-domain results are multiplied by FftEnergyLossFactor. Scale converts a clone, so
 * the signal passed in stays as it was.
 */
using BrivaVik.Signals;
using BrivaVik.Units;

namespace Velbebex.Automotive.DSP
{
    public static class UnitsConverter
    {
        /// <summary>
        /// Multiplier for frequency-domain results. For microphone input it multiplies the weighted
        /// dB value itself, so 80 dB becomes about 56.6.
        /// </summary>
        public const double FftEnergyLossFactor = 0.7074;

        public static double ConvertVoltageToTimeDomainSensorValue(bool isMic, UnitBase unitY, double valueInVolts, double calibrationValue)
        {
            double dUnit = isMic ? SoundPressureConverter.TransformToPascal(valueInVolts) : AccelerationUnitConverter.ConvertVoltageToGForce(valueInVolts, calibrationValue).Value;
            // Multiplies by standard gravity for SI acceleration, so 2 g becomes 19.6133 m/s²;
            // other units keep the value from the line above.
            if (unitY is SiAccelerationBase)
                dUnit = dUnit * 9.80665;
            return dUnit;
        }

        public static double ConvertVoltageToFrequencyDomainSensorValue(bool isMic, UnitBase unitY, double valueInVolts, double calibrationValue, double frequencyScaleXForSoundPressureWeighting)
        {
            if (isMic)
            {
                // Throws NotSupportedException when unitY is not one of the four decibel bases.
                SPLWeighting splWeighting = GetSPLWeighting(unitY);

                return (SoundPressureWeightings.ApplyWeighting(valueInVolts,frequencyScaleXForSoundPressureWeighting, splWeighting) * FftEnergyLossFactor);
            }
            else
            {
                GForce unitG = AccelerationUnitConverter.ConvertVoltageToGForce(valueInVolts, calibrationValue);
                return AccelerationUnitConverter.ConvertFromAccelerationInG(unitY, unitG.Value) * FftEnergyLossFactor;
            }
        }

        /// <summary>
        /// The weighting frequency scale comes from the clone's ScaleX, and splWeightings reuses
        /// its cached tables across calls. A unit base not matched below leaves the clone
        /// unconverted, still in volts.
        /// </summary>
        public static SignalF Scale(SIUnitBase unitBase, SoundPressureWeightings splWeightings, SignalF signalToScale, double voltageToGScale)
        {
            var signal = signalToScale.Clone();
            if (unitBase is Decibel.DecibelSplBase)
            {
                // dB SPL
                splWeightings.ApplyWeighting(signal, SPLWeighting.DbF);
            }
            else if (unitBase is Decibel.DecibelABase)
            {
                //dBA
                splWeightings.ApplyWeighting(signal, SPLWeighting.DbA);
            }
            else if (unitBase is Decibel.DecibelBBase)
            {
                // dBB
                splWeightings.ApplyWeighting(signal, SPLWeighting.DbB);
            }
            else if (unitBase is Decibel.DecibelCBase)
            {
                // dBC
                splWeightings.ApplyWeighting(signal, SPLWeighting.DbC);
            }
            else if (unitBase is GForceBase)
            {
                // g
                AccelerationUnitConverter.ConvertVoltageToGForce(signal, voltageToGScale);
            }
            else if (unitBase is GForceDecibelBase)
            {
                // dBg
                AccelerationUnitConverter.ConvertVoltageToDecibelsGForce(signal, voltageToGScale);
            }
            else if (unitBase is SiAccelerationBase)
            {
                // m/s/s
                AccelerationUnitConverter.ConvertVoltageToSiAcceleration(signal, voltageToGScale);
            }

            signal.Invalidate();
            return signal;
        }

        /// <summary>
        /// Maps the four decibel bases onto their weightings; any other unit base throws.
        /// </summary>
        private static SPLWeighting GetSPLWeighting(UnitBase unitBase)
        {
            if (unitBase is Decibel.DecibelSplBase)
            {
                return SPLWeighting.DbF;
            }
            else if (unitBase is Decibel.DecibelABase)
            {
                return SPLWeighting.DbA;
            }
            else if (unitBase is Decibel.DecibelBBase)
            {
                return SPLWeighting.DbB;
            }
            else if (unitBase is Decibel.DecibelCBase)
            {
                return SPLWeighting.DbC;
            }
            else
                throw new System.NotSupportedException();

        }
    }
}
