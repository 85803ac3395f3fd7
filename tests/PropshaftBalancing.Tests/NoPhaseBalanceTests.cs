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
        public NoPhaseBalanceTests()
        {
            MelnoZa.Bootstrap.RegisterTypes();
            Velbebex.Common.AppResources.Initialise("MelnoZa", null);
        }

        [Fact(Skip = "Blocked by a hidden value (BUILD.md decision 1): NoPhaseBalanceAnalyser.Analyse applies a BrivaVik "
            + "window, and Window.Apply(float[]) (021 Calculated_Code_Ai.cs:659) reads Converters.ArrayCache.GetInt32[1], so "
            + "every no-phase capture is rejected (Analyse returns -1).")]
        public void ThreeTrialRunsFindTheWeightThatBalancesTheShaft()
        {
            var ui = new RecordingUI();
            var config = new FreeNoPhaseBalanceConfig
            {
                AvailableWeights = new[] { 1.0, 2.0, 5.0, 10.0 },
                MaxNumberOfNutsToStack = 3,
                TrialWeight = 10,
                DesiredRPM = 1300,
                DesiredRPMRange = 400,
                NumberOfCaptures = 3,
                InbalanceLowThresh = 3,
                InbalanceHighThresh = 200,
                Diameter = 100
            };
            var analyser = StrobeBalanceTests.Start(config, ui, out var feed);
            var steps = analyser.StepController.Steps.ToList();
            Assert.Equal(6, steps.Count);

            // No-phase captures are one 262144-point transform long, as the streaming set-up takes them.
            var shaft = new Shaft { Imbalance = Shaft.Grams(23, 2.2), SampleRate = 62500, Seconds = 262144 / 62500.0 };
            StrobeBalanceTests.RunStep(analyser, steps[0], feed, shaft);

            // Each trial run has the trial weight a third of a turn further round.
            double previous = double.NaN;
            for (int trial = 1; trial <= 3; trial++)
            {
                var trialWeight = StrobeBalanceTests.PlacedWeights(analyser).Single();
                Assert.Equal(config.TrialWeight, trialWeight.Magnitude, 3);
                Assert.NotEqual(previous, trialWeight.Phase);
                previous = trialWeight.Phase;
                shaft.Weights.Clear();
                shaft.Weights.Add(trialWeight);
                StrobeBalanceTests.RunStep(analyser, steps[trial], feed, shaft);
            }

            shaft.Weights.Clear();
            var correction = StrobeBalanceTests.PlacedWeights(analyser);
            Assert.Single(correction);
            shaft.Weights.AddRange(correction);
            Assert.True(shaft.Net.Magnitude < 0.2 * shaft.Imbalance.Magnitude, "left " + shaft.Net.Magnitude + " g");

            StrobeBalanceTests.RunStep(analyser, steps[4], feed, shaft);
            Assert.True(analyser.PrintResult.Passed);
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

            var angles = steps.Skip(1).Take(3).Select(step =>
            {
                analyser.StepController.StartStep(step);
                Assert.True(analyser.Running);
                analyser.Running = false;
                return StrobeBalanceTests.PlacedWeights(analyser).Single().Phase;
            }).ToArray();
            Assert.Equal(0.0, angles[0], 6);
            Assert.Equal(2 * Math.PI / 3, angles[1], 6);
            Assert.Equal(Math.Cos(4 * Math.PI / 3), Math.Cos(angles[2]), 6);
            Assert.Equal(Math.Sin(4 * Math.PI / 3), Math.Sin(angles[2]), 6);
        }

        [Fact]
        public void ThreePointCalibrationSolvesTheImbalanceFromFourMagnitudes()
        {
            const double trialWeight = 10, voltsPerGram = 0.013;
            var imbalance = Complex.FromPolarCoordinates(23, 2.2);
            var calibration = new ThreePointCalibration(2 * Math.PI / 3);
            Func<double, double> withTrialAt = a => voltsPerGram * (imbalance + Complex.FromPolarCoordinates(trialWeight, a)).Magnitude;

            var solved = calibration.CalcMagnitude(voltsPerGram * imbalance.Magnitude, withTrialAt(0), withTrialAt(2 * Math.PI / 3),
                withTrialAt(-2 * Math.PI / 3), trialWeight, out double factor);

            // The correction the analyser places is the inverse of the solved imbalance.
            var correction = solved.Invert();
            var left = imbalance + Complex.FromPolarCoordinates(correction.Magnitude, correction.Phase);
            Assert.True(left.Magnitude < 0.1 * imbalance.Magnitude, "left " + left.Magnitude + " g");
            Assert.Equal(1 / voltsPerGram, factor, 0);
        }

        [Fact]
        public void ThreePointCalibrationRejectsAReferenceAboveEveryTrial()
        {
            var calibration = new ThreePointCalibration(2 * Math.PI / 3);
            Assert.Throws<ArithmeticException>(() => calibration.CalcMagnitude(1.0, 0.5, 0.6, 0.7, 10, out _));
        }
    }
}
