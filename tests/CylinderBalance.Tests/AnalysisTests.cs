using System;
using BrivaVik.Signals;
using Velbebex.Automotive;
using Velbebex.Automotive.CrankSensor;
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

        [Fact]
        public void TriggerBeforeTheEngineSpeedFailsTheAnalysis()
        {
            // An inductive clamp spark once per revolution at 800 rpm, the first 1 ms into the
            // capture, before the engine speed's first turning point.
            var ripple = AlternatorRipple.Generate(800, new[] { 1.0, 1.0, 0.3, 1.0 }, 5, 0.5);
            var sparks = new short[ripple.Length];
            for (double t = 0.001; t < ripple.Length * AlternatorRipple.SampleInterval; t += 60.0 / 800)
            {
                sparks[(int)(t / AlternatorRipple.SampleInterval)] = 30000;
            }
            var trigger = new SignalS(sparks.Length, AlternatorRipple.SampleInterval, 1.0 / 32767, sparks);

            var analyzer = new CylinderAnalyzer(InputSignal.BatteryAcRipple, 4);

            Assert.Throws<ExceptionTimeTriggerMismatch>(() =>
                analyzer.Analyze(new CylinderBalanceAnalyzeArgs(ripple, trigger, TriggerTypes.InductiveClamp, 4, null)));
        }

        [Fact]
        public void CrankSensorEngineSpeedIsInRpm()
        {
            // A 60-2 crank wheel at 1200 rpm sampled at 100 kS/s: one sine per tooth, flat over
            // the two missing teeth.
            const double interval = 1e-5;
            var data = new short[100000];
            for (int i = 0; i < data.Length; i++)
            {
                double teeth = i * interval * 1200;
                data[i] = Math.Floor(teeth) % 60 < 58 ? (short)Math.Round(16000 * Math.Sin(2 * Math.PI * teeth)) : (short)0;
            }

            var converter = new CrankSignalToEngSpeedFilter();
            var speed = SignalF.Convert(converter.Run(new SignalS(data.Length, interval, 1.0 / 32767, data)));

            Assert.InRange(converter.Rpm, 1190, 1210);
            Assert.InRange(SignalF.Average(speed), 1190, 1210);
        }
    }
}
