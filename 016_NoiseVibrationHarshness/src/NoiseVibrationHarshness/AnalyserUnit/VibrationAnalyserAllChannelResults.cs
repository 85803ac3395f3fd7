/*
 * Splits a set of per-channel FFT results into two groups when it is built, and gives time-domain
 * and frequency-domain views of them for the current display mode. The constructor sorts each
 * non-null FFT result into an acceleration list or a non-acceleration list, and later reads use
 * only those two lists and the raw input. The time-domain view is built from the enabled channels
 * on first read and then cached, so later changes to the display mode do not rebuild it. The FFT
 * view reads the display mode again on every call and rebuilds its combined spectra each time.
 * Instances compare by the earliest DataRange.Low among their channel results.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuavoRix;
using NoiseVibrationHarshness.VibrationSettings;
using NoiseVibrationHarshness.VibrationSettings.HardwareConfiguration;
using Velbebex.Automotive.DSP;

namespace NoiseVibrationHarshness.AnalyserUnit
{
    public class VibrationAnalyserAllChannelResults : IComparable
    {
        private readonly IVibrationSettings vibrationSettings;
        private readonly BrivaVik.Signals.Signal[] timeDomainSignals;
        private List<ITimeDomainResults> timeDomainSignalResults;
        private readonly IEnumerable<IVibrationAnalyserAllChannelResults> fftResultsAllChannels;
        /// <summary>
        /// Filled only by PopulateSignalDisplayResults: channels that are combined in Average, Peak
        /// and VectorSum modes.
        /// </summary>
        private readonly List<IVibrationAnalyserAllChannelResults> _accelerationFftResults = new List<IVibrationAnalyserAllChannelResults>();
        /// <summary>
        /// Also filled by PopulateSignalDisplayResults: channels that are always shown one by one,
        /// appended after the combined entries.
        /// </summary>
        private readonly List<IVibrationAnalyserAllChannelResults> _nonAccelerationFftResults = new List<IVibrationAnalyserAllChannelResults>();
        public VibrationAnalyserAllChannelResults(
            IEnumerable<IVibrationAnalyserAllChannelResults> resultsAllChannels, 
            BrivaVik.Signals.Signal[] timeDomainSignals, 
            IVibrationSettings vibrationSettings)
        {
            fftResultsAllChannels = resultsAllChannels;
            this.timeDomainSignals = timeDomainSignals;
            this.vibrationSettings = vibrationSettings;
            PopulateSignalDisplayResults();
        }
        public IEnumerable<ITimeDomainResults> TimeDomainSignals
        {
            get
            {
                // This returns null before the cache is set, so every read without signals checks
                // again.
                if (timeDomainSignals == null)
                {
                    return null;
                }

                if (timeDomainSignalResults == null)
                {
                    // If the mode matches none of the four cases, this empty list is what gets
                    // cached and returned.
                    timeDomainSignalResults = new List<ITimeDomainResults>();
                    switch (vibrationSettings.CurrentDisplayMode)
                    {
                        case DisplayMode.Single:
                            timeDomainSignalResults = GetSingleTimeDomainResults();
                            break;
                        case DisplayMode.Average:
                            timeDomainSignalResults = GetAverageTimeDomainResults();
                            break;
                        case DisplayMode.VectorSum:
                            timeDomainSignalResults = GetVectorSumTimeDomainResults();
                            break;
                        case DisplayMode.Peak:
                            timeDomainSignalResults = GetPeakTimeDomainResults();
                            break;
                    }
                }
                return timeDomainSignalResults;
            }
        }
        public IEnumerable<IVibrationAnalyserAllChannelResults> FftResultsForCurrentDisplayMode
        {
            get
            {
                IEnumerable<IVibrationAnalyserAllChannelResults> results;
                // Nothing is cached here, so each read builds new combining objects for the mode
                // in effect at that moment.
                switch (vibrationSettings.CurrentDisplayMode)
                {
                    case DisplayMode.VectorSum:
                        results = VectorSumChannelAccelerationResults;
                        break;
                    case DisplayMode.Average:
                        results = AverageChannelAccelerationResults;
                        break;
                    case DisplayMode.Peak:
                        results = PeakChannelAccelerationResults;
                        break;
                    default:
                        // Single and any other mode return every input result unchanged, nulls
                        // included, and append nothing.
                        return FftResultsAllChannels;
                }
                
                // For combining modes, channels kept apart by PopulateSignalDisplayResults come
                // after the combined entries, one entry each.
                if (_nonAccelerationFftResults.Count != 0)
                    results = results.Concat(_nonAccelerationFftResults);
                
                return results;
            }
        }
        public IVibrationAnalyserAllChannelResults PeakFftAllChannelResultForCurrentDisplayMode
        {
            get
            {
                // Picks the entry whose spectrum has the highest RangeY.High; FirstOrDefault gives
                // null when the mode yields nothing.
                return FftResultsForCurrentDisplayMode.NotNull().OrderByDescending(a => a.Spectrum.RangeY.High).FirstOrDefault();
            }
        }
        public IEnumerable<IVibrationAnalyserAllChannelResults> FftResultsAllChannels => fftResultsAllChannels;
        /// <summary>
        /// Selects enabled channels that have IsMic set.
        /// </summary>
        private List<TimeDomainResults> EnabledVibrationTimeDomainResults
        {
            get
            {
                var results = new List<TimeDomainResults>();
                
                foreach (
                    var channel in vibrationSettings.ChannelConfig.ConfigurationBehaviour.GetEnabledVibrationChannels()
                        .Where(a => a.IsMic))
                {
                    // Only the first character of ChannelNo's text is passed to GetChannelIndex,
                    // so a ChannelNo of 12 is looked up as '1'; the index it returns must be
                    // within timeDomainSignals.
                    var channelIndex = vibrationSettings.ChannelConfig.GetChannelIndex(channel.ChannelNo.ToString()[0]);
                    results.Add(new TimeDomainResults(channelIndex, timeDomainSignals[channelIndex], vibrationSettings));
                }
                return results;
            }
        }
        /// <summary>
        /// Selects enabled channels that are neither IsMic nor IsThreeAxis.
        /// </summary>
        private List<TimeDomainResults> EnabledAccelerationTimeDomainResults
        {
            get
            {
                var results = new List<TimeDomainResults>();
                foreach (var channel in vibrationSettings.ChannelConfig.ConfigurationBehaviour.GetEnabledVibrationChannels().Where(a => a.IsMic == false && !a.IsThreeAxis))
                {
                    var channelIndex = vibrationSettings.ChannelConfig.GetChannelIndex(channel.ChannelNo.ToString()[0]);
                    results.Add(new TimeDomainResults(channelIndex, timeDomainSignals[channelIndex], vibrationSettings));
                }
                return results;
            }
        }
        /// <summary>
        /// Selects enabled channels that are IsThreeAxis and not IsMic.
        /// </summary>
        private List<TimeDomainResults> EnabledMicTimeDomainResults
        {
            get
            {
                var results = new List<TimeDomainResults>();
                foreach (var channel in vibrationSettings.ChannelConfig.ConfigurationBehaviour.GetEnabledVibrationChannels().Where(a => a.IsMic == false && a.IsThreeAxis))
                {
                    var channelIndex = vibrationSettings.ChannelConfig.GetChannelIndex(channel.ChannelNo.ToString()[0]);
                    results.Add(new TimeDomainResults(channelIndex, timeDomainSignals[channelIndex], vibrationSettings));
                }
                return results;
            }
        }


        /// <summary>
        /// One entry per enabled channel, in the order GetEnabledVibrationChannels returns them,
        /// with no grouping.
        /// </summary>
        private List<ITimeDomainResults> GetSingleTimeDomainResults()
        {
            var signals = new List<ITimeDomainResults>();

            foreach (var channel in vibrationSettings.ChannelConfig.ConfigurationBehaviour.GetEnabledVibrationChannels())
            {
                var channelIndex = vibrationSettings.ChannelConfig.GetChannelIndex(channel.ChannelNo.ToString()[0]);
                signals.Add(new TimeDomainResults(channelIndex, timeDomainSignals[channelIndex], vibrationSettings));
            }
            return signals;
        }
        /// <summary>
        /// Only the three-axis non-mic group is merged through VectorSumMaths. The non-three-axis
        /// non-mic channels and the mic channels follow as separate entries, in that order.
        /// </summary>
        private List<ITimeDomainResults> GetVectorSumTimeDomainResults()
        {
            var results = new List<ITimeDomainResults>
                {
                    new TimeDomainResultMaths(new VectorSumMaths(), EnabledMicTimeDomainResults, vibrationSettings)
                };
            EnabledAccelerationTimeDomainResults.ForEach(a => results.Add(a));
            EnabledVibrationTimeDomainResults.ForEach(a => results.Add(a));
            return results;
        }
        /// <summary>
        /// Always three merged entries, in the order three-axis, non-three-axis non-mic, mic. An
        /// entry is created even when its group is empty.
        /// </summary>
        private List<ITimeDomainResults> GetAverageTimeDomainResults()
        {
            return new List<ITimeDomainResults>
                {
                    new TimeDomainResultMaths(new AverageMaths(), EnabledMicTimeDomainResults, vibrationSettings),
                    new TimeDomainResultMaths(new AverageMaths(), EnabledAccelerationTimeDomainResults, vibrationSettings),
                    new TimeDomainResultMaths(new AverageMaths(), EnabledVibrationTimeDomainResults, vibrationSettings)
                };
        }
        /// <summary>
        /// Same three groups and order as the Average mode, merged with PeakMaths instead.
        /// </summary>
        private List<ITimeDomainResults> GetPeakTimeDomainResults()
        {
            return new List<ITimeDomainResults>
                {
                    new TimeDomainResultMaths(new PeakMaths(), EnabledMicTimeDomainResults, vibrationSettings),
                    new TimeDomainResultMaths(new PeakMaths(), EnabledAccelerationTimeDomainResults, vibrationSettings),
                    new TimeDomainResultMaths(new PeakMaths(), EnabledVibrationTimeDomainResults, vibrationSettings)
                };
        }
        /// <summary>
        /// Reads only _accelerationFftResults, so a channel that sits in _nonAccelerationFftResults
        /// is never merged here, whatever its unit.
        /// </summary>
        private IEnumerable<IVibrationAnalyserAllChannelResults> SoundPressureChannelResults
        {
            get
            {
                return _accelerationFftResults.NotNull().Where(a => !a.UnitBase.IsAcceleration()).ToArray();
            }
        }
        private IEnumerable<IVibrationAnalyserAllChannelResults> AccelerationChannelResults
        {
            get
            {
                return _accelerationFftResults.NotNull().Where(a => a.UnitBase.IsAcceleration()).ToArray();
            }
        }

        /// <summary>
        /// Gives zero, one or two merged entries: acceleration units first, then the other units.
        /// An empty group adds nothing, so each unit kind stays in its own merged spectrum.
        /// </summary>
        private IEnumerable<IVibrationAnalyserAllChannelResults> PeakChannelAccelerationResults
        {
            get
            {
                var accelerationResults = AccelerationChannelResults;
                var soundPressureResults = SoundPressureChannelResults;
                var ret = new List<IVibrationAnalyserAllChannelResults>();
                if (accelerationResults.Any())
                {
                    ret.Add(new MaxSpectrumMaths(accelerationResults, vibrationSettings));
                }
                if (soundPressureResults.Any())
                {
                    ret.Add(new MaxSpectrumMaths(soundPressureResults, vibrationSettings));
                }
                return ret;
            }
        }
        /// <summary>
        /// Same split and order as PeakChannelAccelerationResults, with each group averaged.
        /// </summary>
        private IEnumerable<IVibrationAnalyserAllChannelResults> AverageChannelAccelerationResults
        {
            get
            {
                var accelerationResults = AccelerationChannelResults;
                var soundPressureResults = SoundPressureChannelResults;
                var ret = new List<IVibrationAnalyserAllChannelResults>();
                if (accelerationResults.Any())
                {
                    ret.Add(new AverageSpectrumMaths(accelerationResults, vibrationSettings));
                }
                if (soundPressureResults.Any())
                {
                    ret.Add(new AverageSpectrumMaths(soundPressureResults, vibrationSettings));
                }
                return ret;
            }
        }
        /// <summary>
        /// Same split and order, with each group merged through VectorSumAllChannelResults.
        /// </summary>
        private IEnumerable<IVibrationAnalyserAllChannelResults> VectorSumChannelAccelerationResults
        {
            get
            {
                var accelerationResults = AccelerationChannelResults;
                var soundPressureResults = SoundPressureChannelResults;
                var ret = new List<IVibrationAnalyserAllChannelResults>();
                if (accelerationResults.Any())
                {
                    ret.Add(new VectorSumAllChannelResults(accelerationResults, vibrationSettings));
                }
                if (soundPressureResults.Any())
                {
                    ret.Add(new VectorSumAllChannelResults(soundPressureResults, vibrationSettings));
                }
                return ret;
            }
        }
        /// <summary>
        /// obj must be a VibrationAnalyserAllChannelResults, or the cast fails. Ordering is by the
        /// earliest start time across each side's channel results.
        /// </summary>
        public int CompareTo(object obj)
        {
            return SortAmongAccelerationAndSoundPressureUnits(FftResultsAllChannels).CompareTo(
                SortAmongAccelerationAndSoundPressureUnits(((VibrationAnalyserAllChannelResults)(obj)).FftResultsAllChannels));
        }

        /// <summary>
        /// First() throws when no non-null result is left, so every instance compared must hold at
        /// least one.
        /// </summary>
        private static double SortAmongAccelerationAndSoundPressureUnits(IEnumerable<IVibrationAnalyserAllChannelResults> results)
        {
            return results.NotNull().OrderBy(a => a.DataRange.Low).First().DataRange.Low;
        }
        private void PopulateSignalDisplayResults()
        {
            // Clearing first means a repeated call rebuilds the two lists without duplicates.
            _accelerationFftResults.Clear();
            _nonAccelerationFftResults.Clear();
            var boxConfigs = vibrationSettings.NvhHardwareConfiguration.NvhBoxConfigurations;

            // When any box is in three-axis mode, each result is placed by the mode of the box its
            // own channel belongs to.
            if (boxConfigs.Exists(b => b.NvhBoxMode == NvhBoxMode.ThreeAxis))
            {
                foreach (var item in FftResultsAllChannels)
                {
                    if (item != null)
                    {
                        // GetInterfaceIndex is given ChannelIndex plus one. The box index it
                        // returns must be a valid index into boxConfigs.
                        var boxIndex = vibrationSettings.ChannelConfig.ConfigurationBehaviour.GetInterfaceIndex(item.ChannelIndex + 1);

                        if (boxConfigs[boxIndex].NvhBoxMode == NvhBoxMode.ThreeAxis)
                        {
                            _accelerationFftResults.Add(item);
                        }
                        else
                        {
                            _nonAccelerationFftResults.Add(item);
                        }
                    }
                }
            }
            else
            {
                // No box is in three-axis mode here, so results are grouped by unit kind, and a
                // group counts as three-axis when it holds more than one result.
                var firstBoxResults = FftResultsAllChannels.NotNull().Where(it => it.UnitBase.IsAcceleration()).ToList();
                var secondBoxResults = FftResultsAllChannels.NotNull().Where(it => !it.UnitBase.IsAcceleration()).ToList();

                var firstBoxHasThreeAxis = firstBoxResults.Count > 1;
                // Example: three acceleration results and one sound-pressure result put the three
                // in _accelerationFftResults to be merged, and the single one in
                // _nonAccelerationFftResults to be shown alone.
                var secondBoxHasThreeAxis = secondBoxResults.Count > 1;

                if (firstBoxHasThreeAxis)
                {
                    _accelerationFftResults.AddRange(firstBoxResults);
                }
                else
                {
                    _nonAccelerationFftResults.AddRange(firstBoxResults);
                }

                if (secondBoxHasThreeAxis)
                {
                    _accelerationFftResults.AddRange(secondBoxResults);
                    return;
                }

                _nonAccelerationFftResults.AddRange(secondBoxResults);
            }
        }
    }
}
