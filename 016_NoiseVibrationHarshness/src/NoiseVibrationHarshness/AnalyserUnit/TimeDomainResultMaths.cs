/*
 * Combines several single-channel time-domain results into one result. The supplied
 * IMathsOperation runs once in the constructor on the results' signals, and its output becomes
 * Data. ChannelIndex comes from the first result. Label is rebuilt from the stored results on each
 * read by MultiChannelResultsNameCreator.
 */
using NoiseVibrationHarshness.VibrationSettings;
using Velbebex;
using BrivaVik.Signals;
using System.Collections.Generic;
using System.Linq;

namespace NoiseVibrationHarshness.AnalyserUnit
{
    public class TimeDomainResultMaths : ITimeDomainResults
    {
        private readonly IVibrationSettings vibrationSettings;
        private readonly IEnumerable<TimeDomainResults> results;

        public TimeDomainResultMaths(IMathsOperation math, IEnumerable<TimeDomainResults> results,
            IVibrationSettings vibrationSettings)
        {
            this.vibrationSettings = vibrationSettings;
            this.results = results;

            // The results are materialised once so that taking the signals and taking the first
            // result do not enumerate the source twice.
            var resultsArray = this.results as TimeDomainResults[] ?? this.results.ToArray();

            var signals = resultsArray.Select(r => r.Data).ToArray();
            Data = math.PerformMaths(signals);
            var firstResult = resultsArray.FirstOrDefault();
            if (firstResult != null)
            {
                // With no results, ChannelIndex stays 0 and Data is whatever the operation returns
                // for an empty array.
                ChannelIndex = firstResult.ChannelIndex;
            }
        }

        #region Public - ITimeDomainResults

        public string Label =>
            new MultiChannelResultsNameCreator(vibrationSettings, results).CreateListViewTitle();

        public Signal Data { get; private set; }
        public int ChannelIndex { get; private set; }

        #endregion
    }
}
