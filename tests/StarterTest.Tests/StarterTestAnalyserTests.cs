using System;
using StarterTest.Analyser;
using Xunit;

namespace StarterTest.Tests
{
    /// <summary>
    /// The verdicts of the analyser on cranking windows made here, handed over the way the form
    /// does it (StarterTestForm.Capture_OnSignal: one args object, SetSignals, a new analyser).
    /// </summary>
    public class StarterTestAnalyserTests
    {
        [Fact]
        public void GoodCrankIsOk_AndLateSolenoidIsSolenoid()
        {
            var good = Cranking.GoodCrank();
            var goodArgs = new StarterTestArgs();
            goodArgs.SetSignals(good.voltage, good.current);

            var fault = Cranking.SolenoidFault();
            var faultArgs = new StarterTestArgs();
            faultArgs.SetSignals(fault.voltage, fault.current);

            Assert.Equal(StarterTestResult.OK, new StarterTestAnalyser().Run(goodArgs));
            Assert.Equal(StarterTestResult.Solenoid, new StarterTestAnalyser().Run(faultArgs));
        }

        [Fact]
        public void TwoCapturesInARow_EachGetTheirOwnVerdict()
        {
            var args = new StarterTestArgs();

            var good = Cranking.GoodCrank();
            args.SetSignals(good.voltage, good.current);
            Assert.Equal(StarterTestResult.OK, new StarterTestAnalyser().Run(args));

            var fault = Cranking.SolenoidFault();
            args.SetSignals(fault.voltage, fault.current);
            Assert.Equal(StarterTestResult.Solenoid, new StarterTestAnalyser().Run(args));
            Assert.Same(fault.voltage.Data, args.Voltage);
        }

        public static TheoryData<double, double, double, StarterTestResult> OtherVerdicts => new TheoryData<double, double, double, StarterTestResult>
        {
            // volts, amps in the first 25 ms, amps after it
            { 10.0, 100, 0, StarterTestResult.Aborted },    // the motor turned, then the current stopped
            { 12.6, 0.5, 0.5, StarterTestResult.Connection }, // nothing ever flowed (under 8 W)
            { 10.0, 3, 0, StarterTestResult.Unknown },     // a little current, then none
            { 9.0, 300, 300, StarterTestResult.Motor },     // the draw never falls off: a dragging motor
        };

        [Theory]
        [MemberData(nameof(OtherVerdicts))]
        public void PowerRulesGiveTheOtherVerdicts(double volts, double earlyAmps, double lateAmps, StarterTestResult expected)
        {
            var args = new StarterTestArgs();
            args.SetSignals(Cranking.Trace(t => volts), Cranking.Trace(t => t < 0.05 ? earlyAmps : lateAmps));

            Assert.Equal(expected, new StarterTestAnalyser().Run(args));
        }

        [Fact]
        public void TooShortACapture_IsRefused()
        {
            var args = new StarterTestArgs { Voltage = new float[39], Current = new float[39] };

            Assert.Throws<InvalidOperationException>(() => new StarterTestAnalyser().Run(args));
        }
    }
}
