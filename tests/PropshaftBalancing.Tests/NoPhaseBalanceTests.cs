/*
 * Checks the no-phase balancing method, which works from vibration magnitudes alone. One test
 * drives the analyser's step controller through the trial steps and reads where the trial weight
 * is placed. Two others call ThreePointCalibration directly, with magnitudes built from a known
 * imbalance. A correct solve must give back a correction that nearly cancels that imbalance. A
 * reference reading larger than all three trial readings must be refused.
 */
using System;
using System.Linq;
using System.Numerics;
using PropshaftBalancing.Analyser.NoPhase;
using PropshaftBalancing.Config;
using Xunit;

namespace PropshaftBalancing.Tests
{
    public class NoPhaseBalanceTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so this setup runs again before every test.
        /// </summary>
        public NoPhaseBalanceTests()
        {
            MelnoZa.Bootstrap.RegisterTypes();
            Velbebex.Common.AppResources.Initialise("MelnoZa", null);
        }

        [Fact]
        public void EachTrialStepPutsTheTrialWeightAThirdOfATurnFurtherRound()
        {
            var config = new NutNoPhaseBalanceConfig
            {
                NumberOfPositions = 6, StartNumber = 1, AvailableWeights = new[] { 5.0, 10.0 }, MaxNumberOfNutsToStack = 2,
                TrialWeight = 10, DesiredRPM = 1300, DesiredRPMRange = 400, NumberOfCaptures = 3
            };
            var analyser = StrobeBalanceTests.Start(config, new RecordingUI(), out _);
            var steps = analyser.StepController.Steps.ToList();

            // Step 0 is skipped and steps 1 to 3 are started in turn. Each must set Running, which
            // the lambda clears again before the next step is started.
            var angles = steps.Skip(1).Take(3).Select(step =>
            {
                analyser.StepController.StartStep(step);
                Assert.True(analyser.Running);
                analyser.Running = false;
                return StrobeBalanceTests.PlacedWeights(analyser).Single().Phase;
            }).ToArray();
            Assert.Equal(0.0, angles[0], 6);
            Assert.Equal(2 * Math.PI / 3, angles[1], 6);
            // The third angle is compared through its cosine and sine, so both 4π/3 and the
            // equivalent −2π/3 pass.
            Assert.Equal(Math.Cos(4 * Math.PI / 3), Math.Cos(angles[2]), 6);
            Assert.Equal(Math.Sin(4 * Math.PI / 3), Math.Sin(angles[2]), 6);
        }

        [Fact]
        public void ThreePointCalibrationSolvesTheImbalanceFromFourMagnitudes()
        {
            const double trialWeight = 10, voltsPerGram = 0.013;
            var imbalance = Complex.FromPolarCoordinates(23, 2.2);
            var calibration = new ThreePointCalibration(2 * Math.PI / 3);
            // Models one reading: the magnitude of the imbalance plus a 10 g trial at angle a,
            // scaled by 0.013 V per gram. For example, a trial at 0 gives 0.013 × |23∠2.2 + 10∠0|.
            Func<double, double> withTrialAt = a => voltsPerGram * (imbalance + Complex.FromPolarCoordinates(trialWeight, a)).Magnitude;

            var solved = calibration.CalcMagnitude(voltsPerGram * imbalance.Magnitude, withTrialAt(0), withTrialAt(2 * Math.PI / 3),
                withTrialAt(-2 * Math.PI / 3), trialWeight, out double factor);

            // The correction the analyser places is the inverse of the solved imbalance.
            var correction = solved.Invert();
            var left = imbalance + Complex.FromPolarCoordinates(correction.Magnitude, correction.Phase);
            // The residual must be below a tenth of 23 g, that is 2.3 g.
            Assert.True(left.Magnitude < 0.1 * imbalance.Magnitude, "left " + left.Magnitude + " g");
            // factor is grams per volt, 1 / 0.013 ≈ 76.9, checked to the nearest whole number.
            Assert.Equal(1 / voltsPerGram, factor, 0);
        }

        [Fact]
        public void ThreePointCalibrationRejectsAReferenceAboveEveryTrial()
        {
            var calibration = new ThreePointCalibration(2 * Math.PI / 3);
            // A reference of 1.0 above trials of 0.5, 0.6 and 0.7 has no solution, so
            // CalcMagnitude throws ArithmeticException.
            Assert.Throws<ArithmeticException>(() => calibration.CalcMagnitude(1.0, 0.5, 0.6, 0.7, 10, out _));
        }
    }
}
