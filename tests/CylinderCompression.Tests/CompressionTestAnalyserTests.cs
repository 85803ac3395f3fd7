using System;
using System.Linq;
using CylinderCompression.Analyser;
using Xunit;

namespace CylinderCompression.Tests
{
    /// <summary>
    /// The analysis of a capture (CompressionTestAnalyser.Analyze, run by the plug-in's
    /// CompressionAnalysisBackgroundWorker). Past its input checks the analysis writes its trace
    /// with Voltage values, whose text needs the hidden StaticUnits.Voltage (BUILD.md decision 1),
    /// so the analysis of a whole capture cannot run here.
    /// </summary>
    public class CompressionTestAnalyserTests
    {
        private const string VoltageHidden = "Blocked: the analysis traces Voltage values, and Unit.ToString needs StaticUnits.Voltage, a hidden value (PDS.Numbers.e[85]); unverified until it can run.";

        public CompressionTestAnalyserTests()
        {
            MelnoZa.Bootstrap.RegisterTypes();
        }

        [Fact(Skip = VoltageHidden)]
        public void OneWeakCylinder_ShowsLow_AndCrankingSpeedIsFound()
        {
            var arguments = new CompressionTestArguments
            {
                CylinderCount = 4,
                ChannelA = Cranking.Voltage(1.0, 5.0, 1.0, new[] { 1.0, 1.0, 0.4, 1.0 }, 250),
            };
            var result = new CompressionTestResult(arguments);

            CompressionTestAnalyser.Analyze(arguments, ref result);

            Assert.InRange(result.Rpm, 240, 260);
            int weakest = Array.IndexOf(result.RelativeCylinderValues, result.RelativeCylinderValues.Min());
            Assert.True(result.RelativeCylinderValues[weakest] < 0.6);
            Assert.All(result.RelativeCylinderValues.Where((v, i) => i != weakest), v => Assert.True(v > 0.9));
        }

        [Theory]
        [InlineData(0.0, 4, "result")]                      // nothing on channel A: "Voltage too low"
        [InlineData(12.6, 13, "arguments.CylinderCount")]   // more cylinders than the test knows
        public void UnusableCapturesAreRefused(double volts, int cylinders, string paramName)
        {
            var arguments = new CompressionTestArguments
            {
                CylinderCount = cylinders,
                ChannelA = Cranking.Voltage(2.0, 0.0, 0.0, new[] { 0.0 }, 250, volts),
            };
            var result = new CompressionTestResult(arguments);

            var error = Assert.Throws<ArgumentOutOfRangeException>(() => CompressionTestAnalyser.Analyze(arguments, ref result));
            Assert.Equal(paramName, error.ParamName);
        }
    }
}
