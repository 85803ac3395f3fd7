using System;
using CylinderCompression.Analyser;
using Xunit;

namespace CylinderCompression.Tests
{
    /// <summary>
    /// The analysis of a capture (CompressionTestAnalyser.Analyze, run by the plug-in's
    /// CompressionAnalysisBackgroundWorker). Past its input checks the analysis writes its trace
    /// with Voltage values, whose text needs the hidden StaticUnits.Voltage,
    /// so the analysis of a whole capture cannot run here.
    /// </summary>
    public class CompressionTestAnalyserTests
    {
        public CompressionTestAnalyserTests()
        {
            MelnoZa.Bootstrap.RegisterTypes();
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
