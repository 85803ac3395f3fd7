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
