/*
 * Holds the FFT results of one channel, which can span several captured spectrum sets, and derives
 * display and report data from them. The spectrum is built by starting from the first set's
 * spectrum and folding every later set into it with MaxEvery. It can then be scaled with the
 * calibration value of the channel's box and the channel's unit. RPM, road speed and gear come
 * only from the first set, so the list must not be empty. Spectra, normalised displays, marker
 * points and report data are all computed on first read and cached in fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NoiseVibrationHarshness.Tach;
using NoiseVibrationHarshness.VibrationSettings;
using NoiseVibrationHarshness.Vibrations;
using Velbebex;
using Velbebex.Automotive.DSP;
using Velbebex.Automotive.DSP.Spectrum;
using NorleFen.Performance;
using BrivaVik.Ranges;
using BrivaVik.Signals;
using BrivaVik.Units;

namespace NoiseVibrationHarshness.AnalyserUnit
{
    [System.Diagnostics.DebuggerDisplay("Time Range: {DataRange}s")]
    public class VibrationAnalyserChannelResults: IVibrationAnalyserAllChannelResults, IResults, IComparable
    {
        /// <summary>
        /// Passed to UnitsConverter.Scale on every scaled spectrum.
        /// </summary>
        private readonly SoundPressureWeightings soundPressureWeightings = new SoundPressureWeightings();
        private readonly List<SpectrumResultSet> results;
        private readonly ITachController tachController;
        private List<VibrationResultSet> reportResults;
        private SpectrumMarkerPoints[] markerPoints;
        private SignalF normalizedRpmDisplay;
        private SignalF normalizedRoadSpeedDisplay;
        private SignalF spectrum;
        private SignalF unscaledSpectrum;
        private readonly int channelIndex;
        private readonly RangeD timeRange;
        private readonly SIUnitBase unitBase;
        private readonly UnitBase frequencyUnit;
        private readonly VibrationController vibrationController;

        private readonly IVibrationSettings vibrationSettings;

        public VibrationAnalyserChannelResults(List<SpectrumResultSet> results, 
            int channel,
            VibrationController vibrationController,
            ITachController tachController,
            RangeD dataRange, IVibrationSettings vibrationSettings)
        {
            this.vibrationSettings = vibrationSettings;
            this.results = results;
            // The unit is fixed here from GetConversionUnits(channel, false), and both scaling and
            // the normalised displays use it.
            unitBase = this.VibrationSettings.GetConversionUnits(channel, false);
            channelIndex = channel;
            this.vibrationController = vibrationController;
            this.tachController = tachController;
            timeRange = dataRange;
            frequencyUnit = VibrationSettings.AdvancedOptions.MaxFrequencyOfInterest.Units;
        }
        /// <summary>
        /// Scaled and unscaled spectra are cached separately, so reading one never forces the other
        /// to be built.
        /// </summary>
        public SignalF Spectrum => spectrum ?? (spectrum = GetSpectrum(true));

        public SignalF UnscaledSpectrum => unscaledSpectrum ?? (unscaledSpectrum = GetSpectrum(false));

        public float RPM => (float)results[0].RPM;

        public float RoadSpeedInMph => (float)results[0].RoadSpeedInMph;

        public int Gear => results[0].Gear;

        public SignalF NormalizedRpmDisplay
        {
            get
            {
                if (normalizedRpmDisplay == null)
                {
                    var spectrum = UnscaledSpectrum;

                    // The order starts at 2 and only rises, to the highest Order among enabled
                    // EngineSpeedVibration entries, truncated to int.
                    var maxVibrationOrder = 2;
                    foreach (var vibration in VibrationController.EnabledVibrations())
                    {
                        if (vibration is EngineSpeedVibration)
                        {
                            maxVibrationOrder = (int)Math.Max(maxVibrationOrder, vibration.Order);
                        }
                    }
                    
                    // Uses the unscaled spectrum, so calibration and unit scaling do not affect
                    // the normalised display.
                    normalizedRpmDisplay = SpectrumRPMAccumulator.Process(spectrum, RPM, maxVibrationOrder, UnitBase);
                }
                return normalizedRpmDisplay;
            }
        }
        public string ListViewTitle => new SingleChannelResultsNameCreator(VibrationSettings, ChannelIndex).CreateListViewTitle();
        public string TooltipHeader => new SingleChannelResultsNameCreator(VibrationSettings, ChannelIndex).CreateTooltipHeader();
        public string Notes => VibrationSettings.ChannelConfig.ConfigurationBehaviour.GetNotes(ChannelIndex, DisplayMode.Single);

        public SignalF NormalizedRoadSpeedDisplay
        {
            get
            {
                if (normalizedRoadSpeedDisplay == null)
                {
                    var spectrum = UnscaledSpectrum;

                    // The value from WheelFrequency is divided by 60 before it is used as the
                    // reference for normalisation.
                    var wheelFreq = (float)tachController.RoadSpeedCalculator.WheelFrequency(results[0].RPM,
                        results[0].RoadSpeedInMph, results[0].Gear)/60f;

                    var maxVibrationOrder = 2;
                    var maxAccelerationFreq = 0;
                    foreach (var vibration in VibrationController.EnabledVibrations())
                    {
                        if (vibration is WheelVibration)
                        {
                            maxVibrationOrder = (int) Math.Max(maxVibrationOrder, vibration.Order);
                        }
                        if (vibration is PropshaftVibration)
                        {
                            // Despite its name, this holds the highest propshaft Order, truncated
                            // to int.
                            maxAccelerationFreq = (int) Math.Max(maxAccelerationFreq, vibration.Order);
                        }
                    }

                    if (maxAccelerationFreq > 1)
                    {
                        // Both frequencies are worked out at 1000 with the same arguments, so
                        // their ratio depends only on the vibration model.
                        var accelFreq = PropshaftVibration.CalculatePropshaftFrequency(VibrationController, 1000, 1, maxAccelerationFreq);
                        var wFreq = WheelVibration.CalculateWheelFrequency(VibrationController, 1000, 1, 1);
                        // Adding 0.5 before the int cast rounds a positive ratio to the nearest
                        // whole number: a ratio of 3.4 becomes 3 and 3.6 becomes 4.
                        maxVibrationOrder = Math.Max(maxVibrationOrder, (int)(0.5+accelFreq/wFreq));
                    }
                    normalizedRoadSpeedDisplay = SpectrumRPMAccumulator.Process(spectrum, wheelFreq,
                        maxVibrationOrder, UnitBase);
                }
                return normalizedRoadSpeedDisplay;
            }
        }

        public SpectrumMarkerPoints[] MarkerPoints
        {
            get
            {
                return markerPoints ?? (markerPoints = Analyser.CalculateMarkerPoints(VibrationController, RPM, RoadSpeedInMph, Gear));
            }
        }

        public IEnumerable<VibrationResultSet> ReportResults
        {
            get
            {
                // Uses the scaled spectrum and the first set's RPM, speed and gear.
                return reportResults ??
                       (reportResults = Analyser.CreateReportData(RPM, RoadSpeedInMph, Gear, VibrationController, Spectrum));
            }
        }

        public int ChannelIndex => channelIndex;

        public RangeD DataRange => timeRange;

        public SIUnitBase UnitBase => unitBase;

        public UnitBase FrequencyUnit => frequencyUnit;

        public VibrationController VibrationController => vibrationController;

        public IVibrationSettings VibrationSettings => vibrationSettings;

        public IEnumerable<VibrationResultSet> ReEvaluateUnknownsByFrequency(double[] unknownFrequencies)
        {
            // Replaces the cached report, so later reads of ReportResults return these
            // re-evaluated results.
            reportResults = Analyser.CreateReportData(RPM, RoadSpeedInMph, Gear, VibrationController, Spectrum, unknownFrequencies);
            return reportResults;
        }

        public int CompareTo(object obj)
        {
            // obj must be a VibrationAnalyserChannelResults. Results are ordered by the start of
            // their time range.
            return DataRange.Low.CompareTo(((VibrationAnalyserChannelResults)(obj)).DataRange.Low);
        }

        private SignalF ScaleSignal(SignalF signalF, double calibrationValue)
        {
            return UnitsConverter.Scale(UnitBase, soundPressureWeightings, signalF, calibrationValue);
        }
        private SignalF GetSpectrum(bool isScaled)
        {
            // The first set is cloned, and MaxEvery writes into that clone rather than into
            // results[0].Spectrum.Data.
            var soundSpectrum = results[0].Spectrum.Clone();
            for (var i = 1; i < results.Count; i++)
            {
                SimpleIoC.Current.Resolve<ILevels>().MaxEvery(results[i].Spectrum.Data, soundSpectrum.Data);
            }
            if (isScaled)
            {
                // The channel index is mapped to the index of its hardware box, and that box's
                // CalibrationValue is used for scaling.
                var boxIndex = VibrationAnalyserResultsHelpers.ConvertVibrationResultsChannelIndexToBoxIndex(VibrationSettings, ChannelIndex);
                var calibrationValue = VibrationSettings.NvhHardwareConfiguration.NvhBoxConfigurations[boxIndex]
                    .CalibrationValue;
                soundSpectrum = ScaleSignal(soundSpectrum, calibrationValue);
            }
            return soundSpectrum;
        }
    }
}
