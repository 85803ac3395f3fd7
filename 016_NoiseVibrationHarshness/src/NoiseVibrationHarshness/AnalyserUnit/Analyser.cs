/*
 * Turns a vehicle's running state (rpm, road speed, gear) into expected vibration frequencies and
 * reads a spectrum at them. Each enabled vibration from the controller is evaluated and divided by
 * 60. CreateReportData reads amplitudes at those points, then adds numbered unknown rows: either
 * up to five unmatched spikes or the amplitudes at caller-given frequencies. CalculateMarkerPoints
 * applies the same formula to pair each enabled vibration with a marker position.
 * GetUnknownSignalFrom drops spikes lying near the expected frequencies.
 */
namespace NoiseVibrationHarshness.AnalyserUnit
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Velbebex.Automotive.DSP;
    using BrivaVik.Signals;
    using static NoiseVibrationHarshness.VibrationAnalyser;
    using MelnoZa.Common.Properties;
    using NoiseVibrationHarshness.Vibrations;

    /// <summary>
    /// The analysis model.
    /// </summary>
    public static class Analyser
    {
        /// <summary>
        /// Create report rows for spectrum.
        /// </summary>
        /// <param name="rpm">RPM</param>
        /// <param name="roadSpeedInMph">Road speed</param>
        /// <param name="gear">Current gear</param>
        /// <param name="vibrationController">Vibration.</param>
        /// <param name="spectrum">Spectrum.</param>
        /// <param name="unknownFrequencies">Unknown frequencies.</param>
        /// <returns>Report rows.</returns>
        public static List<VibrationResultSet> CreateReportData(float rpm, float roadSpeedInMph, int gear, VibrationController vibrationController, SignalF spectrum, double[] unknownFrequencies = null)
        {
            // Calculate's result is divided by 60, so a result of 1800 lands at 30; the order
            // follows EnabledVibrations, which the row building below relies on to pair amps[i]
            // with the i-th vibration.
            double[] frequencyArray = vibrationController.EnabledVibrations().Select(x => x.Calculate(rpm, roadSpeedInMph, gear) / 60.0).ToArray();
            var analyser = new SpectrumProcessingEx(spectrum);
            FrequencySpikeEx[] amps = analyser.AmplitudesAtFrequencies(frequencyArray);

            FrequencySpikeEx[] vibration_amps;
            if (unknownFrequencies == null)
            {
                // Without caller-given frequencies, the unknowns are the spikes the analyser
                // finds, minus those within 1 of any expected frequency.
                vibration_amps = GetUnknownSignalFrom(analyser.Frequencies(), amps).ToArray();
            }
            else
            {
                // With caller-given frequencies there is no filtering and no five-item cap, so one
                // unknown row follows per given frequency.
                vibration_amps = analyser.AmplitudesAtFrequencies(unknownFrequencies);
            }

            var reportRows = new List<VibrationResultSet>();
            var enabledVibrations = vibrationController.EnabledVibrations();
            // Known-vibration rows are added only when every enabled vibration got an amplitude;
            // on a count mismatch the report holds just the unknown rows.
            if (enabledVibrations.Count() == amps.Count())
            {
                reportRows.AddRange(enabledVibrations.Select((x, i) => new VibrationResultSet()
                {
                    Freq = amps[i].Frequency,
                    ScaledAmplitude = amps[i].Magnitude,
                    Name = string.Format("{0} ({1})", x.DisplayName, x.Order),
                    ID = x
                }));
            }

            // Unknown rows are numbered from 1 in array order, so the third row gets suffix 3 and
            // an UnknownVibration with index 2.
            reportRows.AddRange(vibration_amps.Select((v, idx) => new VibrationResultSet()
            {
                Freq = v.Frequency,
                ScaledAmplitude = v.Magnitude,
                Name = $"{Resources.VibrationType_Unknown} {idx + 1}",
                ID = new UnknownVibration(idx, null)
            }));
            return reportRows;
        }

        internal static SpectrumMarkerPoints[] CalculateMarkerPoints(VibrationController vibrationController, float rpm, float roadSpeedInMph, int gear)
        {
            var markerPoints = new List<SpectrumMarkerPoints>();
            foreach (var vibration in vibrationController.EnabledVibrations())
            {
                // Same divide-by-60 as CreateReportData, narrowed to float, so markers sit at the
                // frequencies the report rows read.
                var vibrationFrequency = (float)(vibration.Calculate(rpm, roadSpeedInMph, gear) / 60.0);
                markerPoints.Add(new SpectrumMarkerPoints(vibration, vibrationFrequency));
            }

            return markerPoints.ToArray();
        }

        private static FrequencySpikeEx[] GetUnknownSignalFrom(IEnumerable<FrequencySpikeEx> spikes, IEnumerable<FrequencySpikeEx> excludedFrequencies)
        {
            var unknownSpikes = new List<FrequencySpikeEx>();
            foreach (var frequencySpike in spikes)
            {
                var spikeIsInExcludedFrequencies = false;
                foreach (var excludedFrequency in excludedFrequencies)
                {
                    // The test is strictly less than 1: beside an expected 30.0, a spike at 31.0
                    // is kept and one at 30.9 is dropped.
                    if (Math.Abs(excludedFrequency.Frequency - frequencySpike.Frequency) < 1)
                    {
                        spikeIsInExcludedFrequencies = true;
                    }
                }

                if (spikeIsInExcludedFrequencies)
                {
                    continue;
                }

                unknownSpikes.Add(new FrequencySpikeEx(frequencySpike));
            }

            var returnValue = unknownSpikes.ToArray();
            // The cap keeps the first five in the order the spikes were supplied, before sorting,
            // so these are not necessarily the five lowest frequencies.
            if (returnValue.Length > 5)
            {
                Array.Resize(ref returnValue, 5);
            }

            // Sorted ascending by frequency, so unknown rows are numbered from low to high.
            Array.Sort(returnValue, (x, y) => x.Frequency.CompareTo(y.Frequency));
            return returnValue;
        }
    }
}
