/*
 * Turns a requested time range into per-channel vibration results by cutting it into fixed-length
 * chunks and getting an FFT spectrum set for each chunk and channel. Chunks already computed come
 * from a cache keyed by chunk range; the rest are handed to a DataRequestQueue and computed on its
 * workers while Analyse waits on one event per chunk. Finished spectra are collected per channel
 * in chunk order, wrapped in channel results, and the loudest unknown frequencies are fed back
 * into every channel. Changes to advanced options or the controller empty the cache, and entries
 * outside the signal history's range are pruned on a pool thread.
 */
using MelnoZa.Common;
using NoiseVibrationHarshness.AnalyserUnit;
using NoiseVibrationHarshness.SignalHistory;
using NoiseVibrationHarshness.Tach;
using static NoiseVibrationHarshness.VibrationAnalyser;
using NoiseVibrationHarshness.Vibrations;
using NoiseVibrationHarshness.VibrationSettings;
using Velbebex.Automotive.DSP.Spectrum;
using Velbebex.Common;
using BrivaVik.Ranges;
using BrivaVik.Signals;
using BrivaVik.Units;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

class VibrationAnalyserCache : IDisposable
{
    private readonly VibrationController _controller;
    private readonly IVibrationSettings _settings;
    /// <summary>
    /// Replaced whenever advanced options change, so its size always follows the current FftCount.
    /// </summary>
    private FFTUnit _reusableFftUnit;
    private readonly object _spectrumLock = new object();
    /// <summary>
    /// Its pending work is cancelled when the settings raise PerformCancellationRequest.
    /// </summary>
    private readonly DataRequestQueue _dataRequestQueue = new DataRequestQueue();
    /// <summary>
    /// Ranges and the spectrums calculated for them, results are indexed by channel
    /// </summary>
    private Dictionary<RangeD, Dictionary<int, Tuple<SpectrumResultSet, DisplayChannel>>> _cachedSpectrumResults = new Dictionary<RangeD, Dictionary<int, Tuple<SpectrumResultSet, DisplayChannel>>>();

    public VibrationAnalyserCache(VibrationController controller, IVibrationSettings settings)
    {
        _settings = settings;
        _settings.PerformCancellationRequest += _dataRequestQueue.CancelPending;
        lock (_settings.AdvancedOptions.Lock)
        {
            _controller = controller;
            _controller.Changed += _controller_Changed;
        }
        _settings.AdvancedOptions.AdvancedOptionsChanged += AdvancedOptionsChanged;
        // Called once here so the FFT unit exists before the first Analyse.
        AdvancedOptionsChanged(_settings.AdvancedOptions);
    }

    /// <summary>
    /// Perform calcs and cache
    /// </summary>
    public VibrationAnalyserAllChannelResults Analyse(Request request, ISignalHistory signalHistory, ITachController tachController)
    {
        // Returns null, not an empty result, when the request is already cancelled.
        if (request.Cancelled || _settings == null)
            return null;

        NoiseVibrationHarshness.SignalHistory.SignalHistory signalHistorySignal = (NoiseVibrationHarshness.SignalHistory.SignalHistory)signalHistory;
        float scanTimeSeconds = _settings.AdvancedOptions.ScanTime;
        RangeD range = request.DataRange;
        // Aligns the start to MinScanTime so repeated requests produce equal chunk ranges and hit
        // the cache.
        range = ScaledRange(range, _settings.AdvancedOptions.MinScanTime);

        int maxFrequencyOfInterestHz = _settings.AdvancedOptions.MaxFrequencyOfInterest.Frequency;
        int maxSensorFrequencyResponseHz = _settings.NvhHardwareConfiguration.MaxSensorFrequencyResponse;
        // With max frequency of interest 5000, sensor response 2000 and a file limit of 3000 this
        // gives min(5000, max(2000, 3000)) = 3000; without a file limit it gives min(5000, 2000) =
        // 2000.
        int analyserFreqLimits = (_settings.FileLoadingBehavior.AnalyserFrequencyLimit.HasValue) ? Math.Min(maxFrequencyOfInterestHz, Math.Max(maxSensorFrequencyResponseHz, 
                _settings.FileLoadingBehavior.AnalyserFrequencyLimit.Value)) : Math.Min(maxFrequencyOfInterestHz, maxSensorFrequencyResponseHz);

        // Calculate how many chunks we have
        int count = Math.Max(1, (int)(range.Length / scanTimeSeconds + 0.5));

        List<WaitHandle> waits = new List<WaitHandle>();
        AnalyserFFT fft = new AnalyserFFT(_reusableFftUnit, _settings.AdvancedOptions.Window, 
            new FrequencyValue(analyserFreqLimits, FrequencyUnitFactory.Create('f')));

        var channelConfig = _settings.ChannelConfig;
        var channelIndices = channelConfig.ConfigurationBehaviour.GetVibrationChannels(new NoValidation());
        // Maps signal position to chunk index to spectrum; filled both here and by worker threads,
        // so every write locks its SyncRoot.
        Dictionary<int, Dictionary<int, SpectrumResultSet>> reusedSpectrums = new Dictionary<int, Dictionary<int, SpectrumResultSet>>();
        // Count rounds range length over scan time to the nearest whole chunk, at least one: 10 s
        // over 3 s gives 3.83, truncated to 3.
        for (int i = 0; i < count; i++)
        {
            int chunkIndex = i;
            // Chunk i starts scanTimeSeconds after chunk i-1 but never before the start of the
            // recorded history.
            double start = Math.Max(signalHistorySignal != null && signalHistorySignal.RangeX != null ? signalHistorySignal.RangeX.Low : 0, range.Low + chunkIndex * scanTimeSeconds);
            RangeD chunkRange = new RangeD(start, start+scanTimeSeconds);
            if (!GetCachedSpectrums(chunkRange, chunkIndex, reusedSpectrums))
            {
                // Set in the finally below, so the wait in Analyse ends even when the work returns
                // early or throws.
                ManualResetEvent done = new ManualResetEvent(false);
                waits.Add(done);
                _dataRequestQueue.Enqueue(new MethodInvoker(() =>
                    {
                        try
                        {
                            if (request.Cancelled) return;
                            if (!signalHistorySignal.SignalActive || signalHistorySignal.RangeX.Low > request.DataRange.Low) return;
                            lock (_spectrumLock)
                            {
                                // Rechecked under _spectrumLock because another request may have
                                // cached this chunk after it was queued; this also keeps the Add
                                // below from meeting a duplicate key.
                                if (GetCachedSpectrums(chunkRange, chunkIndex, reusedSpectrums)) return;
                                var dataSignals = signalHistorySignal.SubSignalSectionAtTime(chunkRange.Low,
                                    chunkRange.Length, true, out double sectionStart, out double sectionLength);
                                if (dataSignals == null) return;
                                var fftSignals = dataSignals.Select(s => s == null ? null : fft.Process(s)).ToArray();
                                var gears = signalHistorySignal.GearAt(chunkRange.Low);
                                Dictionary<int, Tuple<SpectrumResultSet, DisplayChannel>> channelResults = new Dictionary<int, Tuple<SpectrumResultSet, DisplayChannel>>();

                                // Precompute spectrums
                                for (int j = 0; j < channelIndices.Count; ++j)
                                {
                                    var channelIndex = channelIndices[j];
                                    // Uses the first character of the channel index's string form
                                    // to find the signal position vIndex.
                                    var vIndex = channelConfig.GetChannelIndex(channelIndex.ToString()[0]);

                                    // Skips channels with no position or no FFT output for this
                                    // chunk.
                                    if (vIndex >= 0 && fftSignals.Length > vIndex && fftSignals[vIndex] != null)
                                    {
                                        var specResultSet = new SpectrumResultSet(fftSignals[vIndex], 
                                            sectionStart, sectionLength, gears);
                                        //DisplayChannel or null
                                        var settingsChannel =
                                            _settings.DisplayChannels.FirstOrDefault<DisplayChannel>(channel =>
                                                channel.ChannelNum == channelIndices[j]);
                                        channelResults.Add(vIndex, new Tuple<SpectrumResultSet, DisplayChannel>(specResultSet, settingsChannel));
                                        lock (((ICollection)reusedSpectrums).SyncRoot)
                                        {
                                            if (!reusedSpectrums.TryGetValue(vIndex, out Dictionary<int, SpectrumResultSet> processedForChannel))
                                            {
                                                //Not calcuated yet so prepare
                                                processedForChannel = new Dictionary<int, SpectrumResultSet>();
                                                reusedSpectrums[vIndex] = processedForChannel;
                                            }
                                            // A missing or disabled display channel stores null,
                                            // which later drops the whole channel from the
                                            // results.
                                            processedForChannel[chunkIndex] = settingsChannel == null || !settingsChannel.Enabled ? null : specResultSet;
                                        }
                                    }
                                }

                                // The cache keeps the spectrum for every channel regardless of
                                // enabled state, so re-enabling a channel needs no recomputation.
                                _cachedSpectrumResults.Add(chunkRange, channelResults);
                            }
                        }
                        finally
                        {
                            done.Set();
                        }
                    }),
                    request);
            }
        }

        // Unprocessed signals for the whole request range go back with the results alongside the
        // spectra.
        var originalSubSignals = signalHistorySignal.SubSignalSectionAtTime(request.DataRange.Low, request.DataRange.Length, false, out _, out _);
        Signal[] originalInterimSignals = null;
        if (originalSubSignals != null)
        {
            originalInterimSignals = originalSubSignals.Select(s => s == null ? null : new SignalS(s)).ToArray();
        }
        var signalRange = signalHistorySignal.Range;

        // Pruning runs without waiting and drops cached chunks whose start lies outside the
        // current history range.
        Velbebex.Common.ThreadPool.StartNew(state => RemoveCacheEntriesFor(signalRange), "Flush Cache", null);
        // Wait on the FFT loop to complete
        if (waits.Count > 0)
        {
            // Blocks until every queued chunk has signalled, whether it computed, returned early
            // or failed.
            foreach (var wait in waits)
            {
                wait.WaitOne();
            }
        }


        if (reusedSpectrums.Count == 0 || request.Cancelled)
        {
            var emptyResults = new List<IVibrationAnalyserAllChannelResults>();
            return new VibrationAnalyserAllChannelResults(emptyResults, originalInterimSignals, _settings);
        }

        var obtainedUnknowns = new List<VibrationResultSet>();
        // Channels holding any null chunk become null entries here and are skipped by NotNull
        // below; ToArray forces the lambda to run, so obtainedUnknowns is complete before it is
        // sorted.
        var channelResultsArray = reusedSpectrums.Select(kvp =>
            {
                // Ordering by chunk index makes the spectra chronological no matter which worker
                // finished first.
                var externalResults = kvp.Value.OrderBy(entry => entry.Key).Select(entry => entry.Value).ToList();

                //Is the entire channel being ignored simply because it is not required
                if (externalResults.Any(spectrum => spectrum == null)) return null;

                var channelResult = new VibrationAnalyserChannelResults(externalResults, kvp.Key, _controller,
                    tachController, range, _settings);
                obtainedUnknowns.AddRange(channelResult.ReportResults.Where(result => result.ID.Type == VibrationType.Unknown));
                return channelResult;
            })
            .ToArray();

        // Takes the five distinct frequencies with the highest scaled amplitude among unknown
        // results from all channels.
        var sortedFrequencies = obtainedUnknowns.OrderByDescending(result => result.ScaledAmplitude).Select(result => result.Freq)
            .Distinct().Take(5).ToArray();
        foreach (var channelResult in QuavoRix.IEnumerableTools.NotNull(channelResultsArray))
        {
            channelResult.ReEvaluateUnknownsByFrequency(sortedFrequencies);
        }

        return new VibrationAnalyserAllChannelResults(channelResultsArray, originalInterimSignals, _settings);
    }

    /// <summary>
    /// Clear the cache, all threads will block
    /// </summary>
    public void ClearCache()
    {
        lock (_spectrumLock)
        {
            // Replaces the dictionary rather than clearing it; inner dictionaries already handed
            // out stay unchanged.
            _cachedSpectrumResults = new Dictionary<RangeD, Dictionary<int, Tuple<SpectrumResultSet, DisplayChannel>>>();
        }
    }


    // Snaps the start of the range down to a multiple of the given time
    private static RangeD ScaledRange(RangeD range, double time)
    {
        // With Low 7.3 and time 2, 7.3 / 2 = 3.65 truncates to 3, so the range starts at 6 and
        // keeps its original length.
        double start = ((int)(range.Low / time)) * time;
        return new RangeD(start, start + range.Length);
    }

    private void RemoveCacheEntriesFor(RangeD range)
    {
        if (range == null) return;
        lock (_spectrumLock)
        {
            // Keys are copied with ToList so entries can be removed while iterating.
            foreach (var area in _cachedSpectrumResults.Keys.Where(r => !range.Includes(r.Low)).ToList())
            {
                _cachedSpectrumResults.Remove(area);
            }
        }
    }

    private bool GetCachedSpectrums(RangeD range, int chunkIndex,
        Dictionary<int, Dictionary<int, SpectrumResultSet>> spectrumResultSets)
    {
        Dictionary<int, Tuple<SpectrumResultSet, DisplayChannel>> channelSpectrumResults;
        bool found;
        lock (_spectrumLock)
        {
            // Only the lookup is locked; cached inner dictionaries are not changed after they are
            // added.
            found = _cachedSpectrumResults.TryGetValue(range, out channelSpectrumResults);
        }
        if (found)
        {
            foreach(var channelSpectrumResult in channelSpectrumResults)
            {
                var channelI = channelSpectrumResult.Key;
                var displayChannel = channelSpectrumResult.Value.Item2;
                lock (((ICollection)spectrumResultSets).SyncRoot)
                {
                    if (!spectrumResultSets.TryGetValue(channelI, out Dictionary<int, SpectrumResultSet> cache))
                    {
                        cache = new Dictionary<int, SpectrumResultSet>();
                        spectrumResultSets[channelI] = cache;
                    }
                    // Copies the cached spectrum into the caller's map, or null when the display
                    // channel is missing or disabled, matching what the worker stores.
                    cache[chunkIndex] = displayChannel == null || !displayChannel.Enabled ? null : channelSpectrumResult.Value.Item1;
                }
            }
            // True means every channel cached for this chunk range has been written for this chunk
            // index.
            return true;
        }
        return false;
    }

    #region IDisposable Members

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool disposing)
    {
        if (disposing)
        {
            // Removes the same handlers attached in the constructor so the settings and controller
            // no longer reference this object.
            _settings.PerformCancellationRequest -= _dataRequestQueue.CancelPending;
            _settings.AdvancedOptions.AdvancedOptionsChanged -= AdvancedOptionsChanged;
            _controller.Changed -= _controller_Changed;
            // Cancels queued work and stops the queue's worker threads.
            _dataRequestQueue.Dispose();
        }
    }

    #endregion

    /// <summary>
    /// Handle changes to advanced options
    /// </summary>
    /// <param name="obj"></param>
    void AdvancedOptionsChanged(AdvancedOptions obj)
    {
        // A new FFT size invalidates every cached spectrum, so the cache is emptied next.
        _reusableFftUnit = new FFTUnit(obj.FftCount);
        ClearCache();
    }

    /// <summary>
    /// Handle changes to the controller
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    void _controller_Changed(object sender, EventArgs e)
    {
        // Any controller change empties the cache, so later requests compute their spectra again.
        ClearCache();
    }
}
