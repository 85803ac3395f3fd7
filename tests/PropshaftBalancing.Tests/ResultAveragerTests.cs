using System.Collections.Generic;
using PropshaftBalancing.Analyser.NoPhase;
using Xunit;

namespace PropshaftBalancing.Tests
{
    public class ResultAveragerTests
    {
        [Fact]
        public void NoPhaseAveragerDropsTheOutlierAndKeepsTheGoodRuns()
        {
            var runs = new List<double> { 10.0, 10.2, 9.9, 10.1, 20.0 };
            Assert.Equal(10.05, NoPhaseResultAverager.CalculatePhaseAndMagnitudeStatistic(runs, 0.5), 6);
            Assert.DoesNotContain(20.0, runs);
        }
    }
}
