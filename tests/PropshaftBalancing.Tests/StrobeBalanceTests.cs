using System;
using System.Globalization;
using System.Linq;
using System.Numerics;
using System.Windows.Forms;
using PropshaftBalancing.Analyser;
using PropshaftBalancing.Analyser.Common;
using PropshaftBalancing.Analyser.Strobe;
using PropshaftBalancing.Config;
using PropshaftBalancing.Config.Interfaces;
using Xunit;

namespace PropshaftBalancing.Tests
{
    public class StrobeBalanceTests
    {
        public StrobeBalanceTests()
        {
            MelnoZa.Bootstrap.RegisterTypes();
            Velbebex.Common.AppResources.Initialise("MelnoZa", null);
        }

        private static NutStrobeBalancingConfig NutConfig() => new NutStrobeBalancingConfig
        {
            NumberOfPositions = 8,
            StartNumber = 1,
            AvailableWeights = new[] { 2.0, 5.0, 10.0 },
            MaxNumberOfNutsToStack = 3,
            SplitWeights = true,
            TrialWeight = 10,
            DesiredRPM = 1300,
            DesiredRPMRange = 400,
            NumberOfCaptures = 3,
            InbalanceLowThresh = 3,
            InbalanceHighThresh = 200,
            Diameter = 100
        };

        internal static BaseBalanceAnalyser Start(IBalanceConfig config, RecordingUI ui, out FeedController feed)
        {
            var analyser = (BaseBalanceAnalyser)BalancingAnalyserFactory.Create(a => a(), ui, config);
            feed = new FeedController();
            analyser.Controller = feed;
            // Not analyser.Reset(): the baseline step's set-up text reads the OemType feature, and
            // FeaturesLookup.GetInstance() gives no lookup under a test host.
            return analyser;
        }

        /// <summary>Runs one step to its end: start it, then capture until it stops running.</summary>
        internal static void RunStep(BaseBalanceAnalyser analyser, BalancingStep step, FeedController feed, Shaft shaft)
        {
            analyser.StepController.StartStep(step);
            Assert.True(analyser.Running);
            for (int i = 0; i < analyser.Config.NumberOfCaptures; i++)
            {
                feed.Feed(shaft);
            }
            // The step ends on the pool thread after Running drops: its result, then the next
            // step's set-up. A step that passes is marked finished last.
            RecordingUI.WaitFor(() => !analyser.Running);
            RecordingUI.WaitFor(() => step.Finished, 2);
        }

        /// <summary>Weights the placement asks for, as grams at angles on the shaft.</summary>
        internal static Complex[] PlacedWeights(BaseBalanceAnalyser analyser) => analyser.WeightPlacementPoints
            .Where(p => !string.IsNullOrEmpty(p.Weight))
            .Select(p => Shaft.Grams(double.Parse(p.Weight.TrimEnd('g'), CultureInfo.CurrentCulture), p.Phase))
            .ToArray();

        [Fact]
        public void StrobeBalanceMovesTheImbalanceTowardZero()
        {
            var ui = new RecordingUI();
            var config = NutConfig();
            var analyser = Start(config, ui, out var feed);
            var steps = analyser.StepController.Steps.ToList();
            var shaft = new Shaft { Imbalance = Shaft.Grams(23, 2.2) };

            RunStep(analyser, steps[0], feed, shaft);
            Assert.True(steps[0].Finished);

            // The trial weight goes where the placement puts it.
            var trial = PlacedWeights(analyser);
            Assert.Single(trial);
            Assert.Equal(config.TrialWeight, trial[0].Magnitude, 3);
            shaft.Weights.Add(trial[0]);
            RunStep(analyser, steps[1], feed, shaft);
            Assert.True(steps[1].Finished);

            // Trial off, the plug-in's correction weights on.
            shaft.Weights.Clear();
            var correction = PlacedWeights(analyser);
            Assert.NotEmpty(correction);
            shaft.Weights.AddRange(correction);
            Assert.True(shaft.Net.Magnitude < 0.2 * shaft.Imbalance.Magnitude, "left " + shaft.Net.Magnitude + " g");

            RunStep(analyser, steps[2], feed, shaft);
            Assert.True(steps[2].Finished);
            Assert.True(analyser.HasPrintData);
            Assert.True(analyser.PrintResult.Passed);

            // Re-running the baseline (after the yes to "all progress will be lost") clears every
            // later step, the placed weights and the print data.
            analyser.StepController.StartStep(steps[0]);
            Assert.All(steps.Skip(1), s => Assert.False(s.Finished || s.Enabled));
            Assert.Empty(PlacedWeights(analyser));
            Assert.False(analyser.HasPrintData);
        }

        [Fact]
        public void VerificationFailsWhenTheImbalanceIsStillAboveTheThreshold()
        {
            var ui = new RecordingUI();
            var analyser = Start(NutConfig(), ui, out var feed);
            var steps = analyser.StepController.Steps.ToList();
            var shaft = new Shaft { Imbalance = Shaft.Grams(23, 2.2) };
            RunStep(analyser, steps[0], feed, shaft);
            shaft.Weights.Add(PlacedWeights(analyser)[0]);
            RunStep(analyser, steps[1], feed, shaft);

            // The trial weight left on and no correction fitted.
            Assert.Throws<TimeoutException>(() => RunStep(analyser, steps[2], feed, shaft));
            Assert.False(steps[2].Finished);
            Assert.False(steps[3].Enabled);
        }

        [Fact]
        public void CalibrateSetsThePhaseOffsetThatLaterBalancesUse()
        {
            var ui = new RecordingUI();
            var config = NutConfig();
            IBalanceConfig completed = null;
            var calibrate = new CalibrateConfig(new Control(), config, c => completed = c);
            var analyser = Start(calibrate, ui, out var feed);
            var step = analyser.StepController.Steps.Single();
            analyser.Reset();

            // A balanced shaft with only the calibration weight on it.
            var shaft = new Shaft();
            shaft.Weights.AddRange(PlacedWeights(analyser));
            Assert.Equal(0.0, shaft.Weights.Single().Phase, 6);
            RunStep(analyser, step, feed, shaft);
            RecordingUI.WaitFor(() => completed != null);
            Assert.Same(config, completed);

            // With that offset a baseline shows the imbalance at its own angle.
            var balance = Start(config, ui, out feed);
            var baseline = new Shaft { Imbalance = Shaft.Grams(15, 1.3) };
            RunStep(balance, balance.StepController.Steps.First(), feed, baseline);
            var shown = balance.CurrentPhasePoints[BalancingVectorType.OriginalImbalance].Vector;
            Assert.True(Math.Abs(Math.IEEERemainder(shown.Phase - 1.3, 2 * Math.PI)) < 0.05, "shown at " + shown.Phase);
        }
    }
}
