/*
 * Base for results that merge several channel results into one. The constructor copies the
 * frequency unit, unit base, marker points, data range and channel index from the first non-null
 * result. Each spectrum property calls the subclass's CalculateSpectrum with a selector on first
 * read and caches the outcome. The scaled Spectrum passes applyScaling, which leads back to
 * ScaleSignal and the calibration value of the box holding that channel. Report data is built once
 * from the first plain channel result against the combined Spectrum.
 */
using QuavoRix;
using NoiseVibrationHarshness.VibrationSettings;
using Velbebex;
using NorleFen.Performance;
using BrivaVik.Signals;
using BrivaVik.Units;
using System;
using System.Collections.Generic;
using System.Linq;
using Velbebex.Automotive.DSP;

namespace NoiseVibrationHarshness.AnalyserUnit
{
    public abstract class VibrationAnalyserAllChannelMathResultBase : IVibrationAnalyserAllChannelResults
    {
        private readonly IEnumerable<IVibrationAnalyserAllChannelResults> m_Channels;
        private readonly SoundPressureWeightings m_SoundPressureWeightings = new SoundPressureWeightings();
        private SignalF m_ScaledDisplaySpectrum;
        private SignalF m_ScaledDisplaySpectrumRoadSpeed;
        private SignalF m_ScaledDisplaySpectrumRpm;
        private SignalF m_UnscaledSpectrum;
        private List<VibrationResultSet> m_ReportResults;
        private readonly UnitBase m_FrequencyUnit;
        private readonly SIUnitBase m_UnitBase;
        private readonly SpectrumMarkerPoints[] m_MarkerPoints;
        private readonly BrivaVik.Ranges.RangeD m_DataRange;
        private readonly int m_ChannelIndex;
        private readonly IVibrationSettings m_VibrationSettings;

        internal VibrationAnalyserAllChannelMathResultBase(IEnumerable<IVibrationAnalyserAllChannelResults> results, IVibrationSettings vibrationSettings)
        {
            // The results are kept unevaluated; every lazy property and name request enumerates
            // them again.
            m_Channels = results;
            this.m_VibrationSettings = vibrationSettings;

            var channel = results.NotNull().FirstOrDefault();
            // With no non-null results, the units, marker points and range keep their defaults and
            // ChannelIndex stays 0.
            if (channel != null)
            {
                m_FrequencyUnit = channel.FrequencyUnit;
                m_UnitBase = channel.UnitBase;
                m_MarkerPoints = channel.MarkerPoints;
                m_DataRange = channel.DataRange;
                m_ChannelIndex = channel.ChannelIndex;
            }
        }

        public string ListViewTitle => new MultiChannelResultsNameCreator (m_VibrationSettings,m_Channels).CreateListViewTitle();

        public string TooltipHeader => new MultiChannelResultsNameCreator (m_VibrationSettings,m_Channels).CreateTooltipHeader();

        public string Notes
        {
            get
            {
                // Notes are empty when the sensor setup is Multiple. Otherwise they come from the
                // configuration behaviour for this channel and the current display mode.
                var isSingleBox = VibrationSettings.NvhHardwareConfiguration.SensorSetup == NoiseVibrationHarshness.VibrationSettings.HardwareConfiguration.SensorSetup.Multiple;
                var behaviour = VibrationSettings.ChannelConfig.ConfigurationBehaviour;
                return isSingleBox ? string.Empty : behaviour.GetNotes(ChannelIndex, VibrationSettings.CurrentDisplayMode);
            }
        }

        public UnitBase FrequencyUnit => m_FrequencyUnit;

        public SIUnitBase UnitBase => m_UnitBase;

        /// <summary>
        /// Caching uses ??, so a null result is not stored and is recalculated on the next read.
        /// </summary>
        public SignalF Spectrum => m_ScaledDisplaySpectrum
                                   ?? (m_ScaledDisplaySpectrum =
                                       CalculateSpectrum(m_Channels, x => x.UnscaledSpectrum, true));

        /// <summary>
        /// The scaled and unscaled properties both combine the channels' UnscaledSpectrum; only the
        /// scaling flag differs.
        /// </summary>
        public SignalF UnscaledSpectrum => m_UnscaledSpectrum
                                           ?? (m_UnscaledSpectrum = CalculateSpectrum(m_Channels,
                                               x => x.UnscaledSpectrum, false));

        public SpectrumMarkerPoints[] MarkerPoints => m_MarkerPoints;

        public BrivaVik.Ranges.RangeD DataRange => m_DataRange;

        public int ChannelIndex => m_ChannelIndex;

        /// <summary>
        /// The road-speed and RPM displays are combined without scaling, since each channel already
        /// supplies its own normalised display.
        /// </summary>
        public SignalF NormalizedRoadSpeedDisplay => m_ScaledDisplaySpectrumRoadSpeed ??
                                                     (m_ScaledDisplaySpectrumRoadSpeed = CalculateSpectrum(m_Channels,
                                                         x => x.NormalizedRoadSpeedDisplay, false));

        public SignalF NormalizedRpmDisplay => m_ScaledDisplaySpectrumRpm ??
                                               (m_ScaledDisplaySpectrumRpm = CalculateSpectrum(m_Channels,
                                                   x => x.NormalizedRpmDisplay, false));

        /// <summary>
        /// This reads the first entry without skipping nulls, so a null first entry yields -1, as
        /// an empty sequence does.
        /// </summary>
        public int Gear => m_Channels.FirstOrDefault()?.Gear ?? -1;

        /// <summary>
        /// Only the first VibrationAnalyserChannelResults in the sequence is used. If there is
        /// none, an empty list is cached. The data is built against the scaled combined Spectrum,
        /// so reading this property may compute that spectrum first.
        /// </summary>
        public IEnumerable<VibrationResultSet> ReportResults =>
            m_ReportResults
            ?? (m_ReportResults = m_Channels.
                OfType<VibrationAnalyserChannelResults>().
                Select(
                    c => Analyser.CreateReportData(c.RPM, c.RoadSpeedInMph, c.Gear, c.VibrationController, Spectrum, null)).
                    FirstOrDefault() ?? new List<VibrationResultSet>());

        /// <summary>
        /// Subclasses combine whatever spectrum getSpectrum picks from each result, and scale the
        /// outcome only when applyScaling is true.
        /// </summary>
        protected abstract SignalF CalculateSpectrum(IEnumerable<IVibrationAnalyserAllChannelResults> results,
            Func<IVibrationAnalyserAllChannelResults, SignalF> getSpectrum, bool applyScaling);

        protected SignalF ScaleSignal(SIUnitBase unitBase, SignalF signalToScale)
        {
            // The box comes from ChannelIndex, the first result's channel, so that box's
            // calibration applies to the whole combined signal.
            var boxIndex = VibrationAnalyserResultsHelpers.ConvertVibrationResultsChannelIndexToBoxIndex(VibrationSettings, ChannelIndex);
            var boxCalibrationValue = VibrationSettings.
                                          NvhHardwareConfiguration.NvhBoxConfigurations[boxIndex].CalibrationValue;
            return UnitsConverter.Scale(unitBase, m_SoundPressureWeightings, signalToScale, boxCalibrationValue);
        }

        protected IVibrationSettings VibrationSettings => m_VibrationSettings;
    }
}
