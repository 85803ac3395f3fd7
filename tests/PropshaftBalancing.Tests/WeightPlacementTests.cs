/*
 * Checks how the three weight placements turn a correction or a trial angle into labelled weights.
 * NutWeightPlacement snaps to fixed positions and either uses one position or splits between the
 * two either side. JubileeWeightPlacement builds the correction from two equal clamps.
 * FreeWeightPlacement puts a weight at the exact angle. Each test builds a placement from a
 * config, calls SetTrialAngle or SetCalibrationVector, and reads Weights, whose entries carry a
 * Label, a Phase and a Weight text such as "12.0g". An entry with an empty Weight is a position
 * that gets nothing.
 */
using System;
using System.Linq;
using PropshaftBalancing.Config;
using PropshaftBalancing.Config.Interfaces;
using PropshaftBalancing.WeightPlacement;
using Velbebex.Automotive.DSP;
using Xunit;

namespace PropshaftBalancing.Tests
{
    public class WeightPlacementTests
    {
        /// <summary>
        /// Turns a weight text such as "12.0g" into 12.0 by stripping the trailing g before
        /// parsing.
        /// </summary>
        private static double Weight(WeightPlacementPoint p) => double.Parse(p.Weight.TrimEnd('g'));

        /// <summary>
        /// Eight positions π/4 apart, numbered from 1, with nuts of 2, 5 and 10 g stacked at most
        /// two high. The possible stacks are therefore 2, 4, 5, 7, 10, 12, 15 and 20 g.
        /// </summary>
        private static NutStrobeBalancingConfig Nut(bool split, NumberingDirection direction = NumberingDirection.Clockwise) => new NutStrobeBalancingConfig
        {
            NumberOfPositions = 8,
            StartNumber = 1,
            NumberingDirection = direction,
            AvailableWeights = new[] { 2.0, 5.0, 10.0 },
            MaxNumberOfNutsToStack = 2,
            SplitWeights = split,
            TrialWeight = 10
        };

        [Fact]
        public void NutPlacementPutsTheClosestStackOnTheNearestPosition()
        {
            var placement = new NutWeightPlacement(Nut(false));
            // 13 g at 3π/4 + 0.1: the nearest position is 3π/4, labelled 4. The closest stack to
            // 13 g is 12 g, 1 g off, against 2 g off for 15 g.
            placement.SetCalibrationVector(Vector.PolarVector(3 * Math.PI / 4 + 0.1, 13));
            var placed = placement.Weights.Where(p => !string.IsNullOrEmpty(p.Weight)).ToList();
            Assert.Equal("4", placed.Single().Label);
            Assert.Equal(12.0, Weight(placed.Single()), 3);
        }

        [Fact]
        public void NutPlacementSplitsBetweenTheTwoPositionsEitherSide()
        {
            var placement = new NutWeightPlacement(Nut(true));
            var wanted = Vector.PolarVector(3 * Math.PI / 4 + 0.3, 15);
            placement.SetCalibrationVector(wanted);
            var placed = placement.Weights.Where(p => !string.IsNullOrEmpty(p.Weight)).ToList();
            // 3π/4 + 0.3 lies between position 4 at 3π/4 and position 5 at π, so both get part of
            // the 15 g.
            Assert.Equal(new[] { "4", "5" }, placed.Select(p => p.Label).OrderBy(l => l));
            // The ideal shares add up to the correction; each position gets the heaviest stack not
            // above its share (stacks of two from 2, 5 and 10 g).
            var ideal = placed.Aggregate(Vector.PolarVector(0, 0), (v, p) => v + Vector.PolarVector(p.Phase, p.IdealWeight));
            Assert.True((ideal - wanted).Magnitude < 1e-9);
            var stacks = new[] { 2.0, 4, 5, 7, 10, 12, 15, 20 };
            Assert.All(placed, p => Assert.Equal(stacks.Where(s => s <= p.IdealWeight).Max(), Weight(p), 3));
        }

        [Fact]
        public void NutNumberingAnticlockwiseRunsTheLabelsTheOtherWay()
        {
            var placement = new NutWeightPlacement(Nut(false, NumberingDirection.CounterClockwise));
            // With anticlockwise numbering, position 2 sits at −π/4, so an angle 0.05 past it
            // snaps back to −π/4.
            Assert.Equal(Math.PI / 4, placement.FindNearest(-Math.PI / 4 + 0.05).Phase * -1, 6);
            Assert.Equal("2", placement.FindNearest(-Math.PI / 4).Label);
        }

        [Fact]
        public void NutTrialWeightGoesOnTheNearestPositionAndIsRemovedAgain()
        {
            var placement = new NutWeightPlacement(Nut(false));
            // 0.6 rad is 0.19 from π/4 and 0.6 from 0, so the trial snaps to π/4, and
            // SetTrialAngle returns that snapped angle.
            Assert.Equal(Math.PI / 4, placement.SetTrialAngle(0.6), 6);
            // The trial weight text is shown with one decimal place.
            Assert.Equal("10.0g", placement.Weights.Single(p => !string.IsNullOrEmpty(p.Weight)).Weight);
            Assert.NotEqual(string.Empty, placement.GetRemoveTrialWeightText());
            placement.RemoveTrial();
            Assert.DoesNotContain(placement.Weights, p => !string.IsNullOrEmpty(p.Weight));
        }

        [Fact]
        public void JubileeClampsSpreadSoTheirSumIsTheCorrection()
        {
            var placement = new JubileeWeightPlacement(new JubileeStrobeBalanceConfig { TrialWeight = 10 });
            var wanted = Vector.PolarVector(1.0, 10);
            placement.SetCalibrationVector(wanted);
            var clamps = placement.Weights;
            Assert.Equal(2, clamps.Count);
            // Each clamp weighs the 10 g trial weight. Two of them at 1 rad ± 60° add to 2 × 10 ×
            // cos 60° = 10 g at 1 rad.
            var sum = clamps.Aggregate(Vector.PolarVector(0, 0), (v, p) => v + Vector.PolarVector(p.Phase, 10));
            Assert.True((sum - wanted).Magnitude < 1e-6);
            // 1 rad ± 60°: labels to the nearest 10 degrees round the shaft.
            Assert.Equal(new[] { "120", "360" }, clamps.Select(p => new string(p.Label.TakeWhile(char.IsDigit).ToArray())).OrderBy(l => l));
            // The description names the clamps by their labels.
            Assert.Contains(clamps[1].Label, placement.WeightPlacementDescription);
        }

        [Fact]
        public void JubileeClampsInMillimetresMeasureRoundTheCircumference()
        {
            var config = new JubileeStrobeBalanceConfig { TrialWeight = 10, AngleUnit = ImbalanceAngleUnit.Millimeters, Circumference = 400 };
            var placement = new JubileeWeightPlacement(config);
            placement.SetTrialAngle(Math.PI / 2);
            // π/2 on a 400 mm circumference is a quarter turn, 100 mm, and both trial clamps carry
            // that label.
            Assert.All(placement.Weights, p => Assert.Equal("100mm", p.Label));
            Assert.Contains("100mm", placement.GetTrialWeightText());
        }

        [Fact]
        public void FreeWeightGoesAtTheExactAngleWithTheClosestStack()
        {
            var config = new FreeStrobeBalanceConfig { AvailableWeights = new[] { 2.0, 5.0, 10.0 }, MaxNumberOfNutsToStack = 2, TrialWeight = 10 };
            var placement = new FreeWeightPlacement(config);
            // Free placement does not snap, so the trial stays at exactly 0.3 rad.
            Assert.Equal(0.3, placement.SetTrialAngle(0.3));
            placement.SetCalibrationVector(Vector.PolarVector(2.0, 13));
            // RemoveTrial after the correction leaves only the correction weight in Weights.
            placement.RemoveTrial();
            var placed = placement.Weights.Single();
            Assert.Equal(2.0, placed.Phase);
            // 12 g is the closest stack to 13 g. The label starting 115 is 2 rad ≈ 114.6°,
            // rounded.
            Assert.Equal(12.0, Weight(placed), 3);
            Assert.StartsWith("115", placed.Label);
            Assert.Contains(placed.Weight, placement.WeightPlacementDescription);

            // A correction of 1.5 g places no weight at all.
            placement.SetCalibrationVector(Vector.PolarVector(2.0, 1.5));
            Assert.Empty(placement.Weights);
        }
    }
}
