/*
 * Maps a balance correction onto a fixed ring of numbered nut positions and chooses stacked nut
 * weights for them. The constructor lays out evenly spaced positions. A trial highlights the
 * nearest position with the trial weight. A calibration vector is either split between the two
 * positions around its phase or rounded to the single nearest one. Stacks come from a Weights
 * table, which returns the heaviest stack not above the wanted mass, and the description is built
 * from the points whose Weight text is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Text;
using Velbebex.Automotive.DSP;
using Velbebex.Common;
using PropshaftBalancing.Config.Interfaces;
using PropshaftBalancing.Properties;

namespace PropshaftBalancing.WeightPlacement
{
    public class NutWeightPlacement : WeightPlacementBase, IWeightPlacement
    {

        #region Nut Weight Placement

        /// <summary>
        /// Angle between neighbouring positions in radians, negative when numbering runs
        /// counter-clockwise.
        /// </summary>
        private readonly double _mRadianSpacing;

        private readonly bool _splitWeights;
        private readonly double _trialWeight;
        private readonly Color _placedColour = Color.LightGreen;
        private readonly Weights _weights;
        private WeightPlacementPoint _trialPoint;
        private readonly Color _selectedColor = Color.Red;

        private Vector _vector;

        /// <summary>
        /// Filled in the constructor; the points are cleared and refilled in place rather than
        /// rebuilt.
        /// </summary>
        private List<WeightPlacementPoint> _weightPoints;

        

        public NutWeightPlacement(INutPlacementBalanceConfig config)
            : this(
                config.AvailableWeights, config.NumberOfPositions, config.NumberingDirection, config.StartNumber,
                config.TrialWeight,
                config.SplitWeights, config.MaxNumberOfNutsToStack, config)
        {
        }

        public NutWeightPlacement(double[] availableWeights, int numberOfPositions,
            NumberingDirection numberingDirection, int startNumber,
            double trialWeight,
            bool splitWeights, int maxNumberOfNutsToStack, IBalanceConfig config)
            : base(config)
        {
            _trialWeight = trialWeight;
            _splitWeights = splitWeights;
            _weights = new Weights(availableWeights, maxNumberOfNutsToStack);
            // Example: 8 positions with start number 1 give 45° spacing and labels 1 to 8, with
            // position n at n·spacing from zero.
            _mRadianSpacing = (Math.PI * 2.0) / numberOfPositions;
            if (numberingDirection == NumberingDirection.CounterClockwise) {
                _mRadianSpacing = -1.0 * _mRadianSpacing;
            }
            _weightPoints = new List<WeightPlacementPoint>();
            for (int n = 0; n < numberOfPositions; n++) {
                _weightPoints.Add(new WeightPlacementPoint(n * _mRadianSpacing, (n + startNumber).ToString()));
            }
        }
        #region IWeightPlacement

        #region Properties

        /// <summary>
        /// Describes the weights that need to be placed on the component to balance it.
        /// </summary>
        public String WeightPlacementDescription {
            get {
                StringBuilder sb = new StringBuilder();
                List<WeightPlacementPoint> placed = new List<WeightPlacementPoint>();
                // A point counts as placed when its Weight is non-empty, which includes a
                // highlighted trial point as well as calibration nuts.
                foreach (WeightPlacementPoint p in Weights) {
                    if (!String.IsNullOrEmpty(p.Weight)) {
                        placed.Add(p);
                    }
                }
                // One point: the ideal mass is the vector magnitude and the suggested mass is the
                // rounded stack at that position.
                if (placed.Count == 1) {
                    string nutLabel = String.Format(Resources.PropshaftPluginAtLocation, placed[0].Label);
                    sb.AppendLine(
                        String.Format(Resources.PropshaftPluginIdealBalance,
                            FormatWeight(_vector.Magnitude),
                            nutLabel));
                    sb.AppendLine(String.Format(Resources.PropshaftPluginSuggestedBalance, placed[0].Weight, nutLabel));
                }
                else if (placed.Count == 2) {
                    string nutLabels = String.Format(Resources.PropshaftPluginResultsBetweenLocations, placed[0].Label, placed[1].Label);
                    sb.AppendLine(
                        String.Format(Resources.PropshaftPluginIdealBalance,
                            FormatWeight(_vector.Magnitude), nutLabels));
                    string nutLabelOne = String.Format(Resources.PropshaftPluginAtLocation, placed[0].Label);
                    string nutLabelTwo = String.Format(Resources.PropshaftPluginAtLocation, placed[1].Label);
                    sb.AppendLine(String.Format(
                        Resources.PropshaftPluginResultsSuggestedBalanceWeight,
                        placed[0].Weight, nutLabelOne, placed[1].Weight, nutLabelTwo));
                }
                else if (placed.Count == 0) {
                    sb.AppendLine(AppResources.GetString("NutWeightPlacement_WeightPlacementDescription_No_weights_required", true, false));
                }
                else {
                    throw new InvalidOperationException("Split on more than 2 points!!");
                }
                return sb.ToString();
            }
        }

        public List<WeightPlacementPoint> Weights
        {
            get => _weightPoints;
            private set => _weightPoints = value;
        }

        public String SetupText => null;

        #endregion

        #region Nut-specific Methods

        #region Calc Magnitudes for Split Weights

        /// <summary>
        /// Phase tolerance in radians under which a vector counts as lying on one of the two
        /// positions.
        /// </summary>
        private const double SamePhaseTolerance = 0.0017453292519943296;

        /// <summary>
        /// Solves v = magA·u(phaseA) + magB·u(phaseB) by Cramer's rule, where φ is v's phase: magA
        /// = |v|·sin(phaseB − φ)/sin(phaseB − phaseA) and magB = |v|·sin(phaseA − φ)/sin(phaseA −
        /// phaseB). Example: |v| = 10 at 22.5°, with positions at 0° and 45°, gives about 5.41 for
        /// each. A vector outside the arc between the two phases makes one result negative and
        /// throws. A vector lying on a position puts its whole magnitude there.
        /// </summary>
        public static void CalcMagnitudes(Vector v,
            double phaseA, double phaseB, out double magA, out double magB)
        {
            if (v.PhaseDifference(phaseA) < SamePhaseTolerance) // If point is nearest point a
            {
                magA = v.Magnitude;
                magB = 0.0;
                return;
            }
            if (v.PhaseDifference(phaseB) < SamePhaseTolerance) // If point is nearest point b
            {
                magA = 0.0;
                magB = v.Magnitude;
                return;
            }
            magA = v.Magnitude * (Math.Cos(v.Phase) * Math.Sin(phaseB) - Math.Sin(v.Phase) * Math.Cos(phaseB)) /
                   (Math.Cos(phaseA) * Math.Sin(phaseB) - Math.Sin(phaseA) * Math.Cos(phaseB));
            magB = v.Magnitude * (Math.Cos(v.Phase) * Math.Sin(phaseA) - Math.Sin(v.Phase) * Math.Cos(phaseA)) /
                   (Math.Cos(phaseB) * Math.Sin(phaseA) - Math.Sin(phaseB) * Math.Cos(phaseA));
            if (magA < 0.0 || magB < 0.0) {
                throw new ArgumentException("Phase of v should be between phaseA and phaseB", "v");
            }
        }

        #endregion

        public double SetTrialAngle(double trialAngle)
        {
            RemoveTrial();
            // Snaps the requested angle to the closest position; the returned phase is that
            // position's, which can differ from trialAngle.
            _trialPoint = FindNearest(trialAngle);
            if (_trialPoint != null) {
                _trialPoint.Color = _selectedColor;
                _trialPoint.Weight = FormatWeight(_trialWeight);
            }

            return _trialPoint.Phase;
        }

        public String GetTrialWeightText() => Resources.MessagePartPlaceBalanceWeight + " " 
            + String.Format(Resources.MessageGramsAtLocation, _trialPoint.Weight, _trialPoint.Label);
        
        public string GetRemoveTrialWeightText()
        {
            if (_trialPoint != null)
            {
                return String.Format(Resources.BalanceProcedureRemoveCalibrationWeight, _trialPoint.Weight, _trialPoint.Label);
            }
            return string.Empty;
        }

        public void RemoveTrial()
        {
            if (_trialPoint != null)
            {
                _trialPoint.Clear();
                _trialPoint = null;
            }
        }

        /// <summary>
        /// Clears every position first, so any trial highlight is wiped too. Splitting is tried
        /// only when configured and falls back to a single nearest nut when it returns false. A
        /// null vector leaves all positions empty.
        /// </summary>
        public void SetCalibrationVector(Vector vector)
        {
            foreach (WeightPlacementPoint p in Weights) {
                p.Clear();
            }

            _vector = vector;
            if (_vector == null) {
                return;
            }
            if (_splitWeights && CalculateSplitNutsForVector(_vector)) {
                return;
            }
            CalculateNutsForVector(_vector);
        }

        public void Reset()
        {
            RemoveTrial();
            SetCalibrationVector(null);
        }

        public WeightPlacementPoint FindNearest(double angle)
        {
            double phaseDifference = Double.PositiveInfinity;
            WeightPlacementPoint closest = null;
            foreach (WeightPlacementPoint p in Weights) {
                // Distance is the PhaseDifference between a unit vector at the angle and each
                // position. On a tie the earlier position wins, and with no positions null is
                // returned.
                double newPhase = Vector.PolarVector(angle, 1.0).PhaseDifference(p.Phase);
                if (newPhase < phaseDifference) {
                    phaseDifference = newPhase;
                    closest = p;
                }
            }
            return closest;
        }

        public WeightPlacementPoint Find2ndNearest(Vector trialPoint, WeightPlacementPoint nearest)
        {
            // Uses the absolute spacing so the test works for either numbering direction. If v is
            // within one spacing of the position one step ahead in angle, that neighbour is
            // chosen; otherwise the one a step behind.
            double alternateOffset = Math.Abs(_mRadianSpacing);
            return trialPoint.PhaseDifference(nearest.Phase + alternateOffset) < alternateOffset
                ? FindNearest(nearest.Phase + alternateOffset)
                : FindNearest(nearest.Phase - alternateOffset);
        }

        private void CalculateNutsForVector(Vector v)
        {
            WeightPlacementPoint point = FindNearest(v.Phase);
            // An empty result means the magnitude is below the lightest stack, so nothing is
            // placed.
            double[] weights = _weights.GetCloseValue(v.Magnitude);
            if (weights.Length == 0) {
                return;
            }

            // IdealWeight keeps the exact mass, while Weight shows the rounded stack total.
            point.IdealWeight = v.Magnitude;
            // The shown weight is the whole stack, up to MaxNumberOfNutsToStack nuts.
            point.Weight = FormatWeight(weights.Sum());
            point.Color = _placedColour;
        }

        private bool CalculateSplitNutsForVector(Vector v)
        {
            WeightPlacementPoint nearest = FindNearest(v.Phase);
            WeightPlacementPoint nextNearest = Find2ndNearest(v, nearest);
            double magA;
            double magB;
            CalcMagnitudes(v, nearest.Phase, nextNearest.Phase, out magA, out magB);
            double[] weightsA = _weights.GetCloseValue(magA);
            double[] weightsB = _weights.GetCloseValue(magB);
            // Returning false hands over to the single-nut path, which happens when either side
            // would get no nut or the whole magnitude falls on the nearest position.
            if (weightsA.Length == 0 || (magB <= 0.0) || weightsB.Length == 0) {
                return false;
            }
            nearest.IdealWeight = magA;
            nearest.Weight = FormatWeight(weightsA.Sum());
            nearest.Color = _placedColour;
            nextNearest.IdealWeight = magB;
            nextNearest.Weight = FormatWeight(weightsB.Sum());
            nextNearest.Color = _placedColour;
            return true;
        }

        #endregion

        #endregion

        #endregion

    }
}
