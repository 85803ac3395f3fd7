/*
 * Checks that both result averagers remove an outlier from the list passed in, in place, and
 * average what remains.
 */
using System.Collections.Generic;
using System.Linq;
using PropshaftBalancing.Analyser.NoPhase;
using PropshaftBalancing.Analyser.Strobe;
using Velbebex.Automotive.DSP;
using Xunit;

namespace PropshaftBalancing.Tests
{
    public class ResultAveragerTests
    {
        [Fact]
        public void NoPhaseAveragerDropsTheOutlierAndKeepsTheGoodRuns()
        {
            var runs = new List<double> { 10.0, 10.2, 9.9, 10.1, 20.0 };
            // 20.0 lies far outside the 0.5 spread, so it is dropped. The mean of the other four
            // is 40.2 / 4 = 10.05.
            Assert.Equal(10.05, NoPhaseResultAverager.CalculatePhaseAndMagnitudeStatistic(runs, 0.5), 6);
            Assert.DoesNotContain(20.0, runs);
        }

        [Fact]
        public void StrobeAveragerDropsThePhaseOutlierAndKeepsTheGoodCaptures()
        {
            var captures = new[] { 1.0, 1.05, 1.1, 1.15, 2.5 }.Select(phase => Vector.PolarVector(phase, 2.0)).ToList();
            var average = StrobeResultAverager.CalculatePhaseAndMagnitudeStatistic(captures, 0.05);
            Assert.Equal(4, captures.Count);
            // The 2.5 rad capture is removed, and the other phases average (1 + 1.05 + 1.1 + 1.15)
            // / 4 = 1.075.
            Assert.Equal(1.075, average.Phase, 2);
        }
    }
}
