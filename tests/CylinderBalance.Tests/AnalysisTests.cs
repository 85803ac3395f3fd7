using System.Linq;
using Velbebex.Automotive;
using Xunit;

namespace CylinderBalance.Tests
{
    /// <summary>
    /// The plug-in's analysis as CylinderBalance.AnalyzeSignalSignal runs it on a captured ripple:
    /// CylinderAnalyzer on channel A, then the result data set the bar graph and print read.
    /// </summary>
    public class AnalysisTests
    {
        /// <summary>
        /// The analysis ends in AnalysisHelpers.SetCylinderSignal, which labels each cylinder's
        /// signal with StaticUnits.Percentage; that unit is built from hidden values (BUILD.md
        /// decision 1), so every analysis that finds an engine throws HiddenValueException there.
        /// </summary>
        private const string PercentageHidden = "Blocked by a hidden value: StaticUnits.Percentage (ArrayCache.GetInt32[65]) in CylinderAnalyzer.AnalysisHelpers.SetCylinderSignal";

        public AnalysisTests()
        {
            MelnoZa.Bootstrap.RegisterTypes();
        }

        private static CylinderDataSet Analyse(BrivaVik.Signals.SignalS ripple, int cylinders, out CylinderBalanceAnalyzeResult result)
        {
            var analyzer = new CylinderAnalyzer(InputSignal.BatteryAcRipple, cylinders);
            result = analyzer.Analyze(new CylinderBalanceAnalyzeArgs(ripple, null, TriggerTypes.None, cylinders, null));
            var dataSet = new CylinderDataSet(cylinders);
            dataSet.Update(result, false);
            return dataSet;
        }

        [Fact(Skip = PercentageHidden)]
        public void OneWeakCylinderShowsLowAndFailsTheVerdict()
        {
            var ripple = AlternatorRipple.Generate(800, new[] { 1.0, 1.0, 0.25, 1.0 }, 5, 0.2);

            CylinderBalanceAnalyzeResult result;
            var dataSet = Analyse(ripple, 4, out result);

            Assert.Null(result.Exception);
            Assert.InRange(result.Rpm, 750, 850);
            var averages = dataSet.Snapshots.Select(r => r.Cylinder.Average).ToArray();
            var weakest = averages.Min();
            Assert.Single(averages, a => a == weakest);
            Assert.True(weakest < 0.3, string.Join(" ", averages));
            Assert.All(averages.Where(a => a != weakest), a => Assert.True(a > 0.6, string.Join(" ", averages)));
            Assert.False(dataSet.IsNormal);
            Assert.Null(dataSet.StatusMessage);
        }

        [Fact(Skip = PercentageHidden)]
        public void BalancedEnginePassesTheVerdict()
        {
            var ripple = AlternatorRipple.Generate(800, new[] { 1.0, 1.0, 1.0, 1.0 }, 5, 0.2);

            CylinderBalanceAnalyzeResult result;
            var dataSet = Analyse(ripple, 4, out result);

            Assert.Null(result.Exception);
            Assert.All(dataSet.Snapshots, r => Assert.True(r.Cylinder.Average > 0.6));
            Assert.True(dataSet.IsNormal);
        }

        [Fact]
        public void FlatInputCannotBeDetected()
        {
            var flat = AlternatorRipple.Generate(800, new[] { 1.0, 1.0, 1.0, 1.0 }, 5, 0);

            CylinderBalanceAnalyzeResult result;
            var dataSet = Analyse(flat, 4, out result);

            Assert.Equal(Properties.Resources.ExceptionMessageAmplitudeLow, result.Exception.Message);
            Assert.Null(dataSet.Snapshots);
            Assert.Equal("No Signal detected on chA", dataSet.StatusMessage);
        }
    }
}
