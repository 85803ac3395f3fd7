/*
 * Places a balance correction as two equal clamps whose combined pull matches a requested
 * imbalance vector, and builds the text labels for their positions. A trial and a calibration both
 * go through the static angle solver, which turns a vector into a pair of phases. The instance
 * methods then rebuild the two-point Weights list in the trial or calibration colour. Labels come
 * from the phase in degrees, passed through the base class Scale and rounded to the nearest 10.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Velbebex.Automotive.DSP;
using PropshaftBalancing.Config.Interfaces;
using PropshaftBalancing.Properties;

namespace PropshaftBalancing.WeightPlacement
{
    public class JubileeWeightPlacement : FreePlacementBase, IWeightPlacement
    {
        #region Free Weight Placement

        /// <summary>
        /// Vectors shorter than this are treated as needing no correction.
        /// </summary>
        public const double MinimumWeightToSplit = 0.1;

        private List<WeightPlacementPoint> _weights;

        #region Constructor

        public JubileeWeightPlacement(IBalanceConfig config)
            : base(config)
        {
            Reset();
        }

        #endregion

        #region Helper Functions

        /// <summary>
        /// Two weights of trialWeight at phase ± offset add up to 2·trialWeight·cos(offset) along
        /// the vector's phase, so offset = acos(magnitude / (2·trialWeight)). Example: trial weight
        /// 10 and magnitude 10 give a ratio of 0.5 and an offset of π/3, so the clamps go at phase
        /// −60° and +60°. A null or tiny vector returns 0 and π, two opposite clamps that cancel. A
        /// ratio of 1 or more puts both clamps at the phase, the largest pull the pair can give.
        /// </summary>
        public static Tuple<double, double> SetCalibrationVector(Vector vector, double trialWeight)
        {
            if (vector == null || vector.Magnitude < MinimumWeightToSplit) {
                return new Tuple<double, double>(0.0, Math.PI);
            }

            // below, the phase offset angle = arc cosine of (magnitude/(2.0*trialweight)).  This angle can be positive or negative.
            double ratio = vector.Magnitude / (2.0 * trialWeight);
            double offsetAngle = ratio >= 1.0 ? 0.0 : Math.Acos(ratio);

            // angle of weights = vector's phase +/- offset angle.
            return new Tuple<double, double>(vector.Phase - offsetAngle, vector.Phase + offsetAngle);
        }

        /// <summary>
        /// Midpoints round away from zero: 45 becomes 50, −45 becomes −50 and 44 becomes 40.
        /// </summary>
        public static double RoundToNearest10(double phase)
        {
            return (10.0 * (Math.Round(phase / 10.0, MidpointRounding.AwayFromZero)));
        }

        #endregion

        #endregion

        #region IWeightPlacement

        #region Properties

        public List<WeightPlacementPoint> Weights
        {
            get => _weights;
            private set => _weights = value;
        }

        public String WeightPlacementDescription => GetTrialWeightText();

        public String SetupText {
            get {
                StringBuilder sb = new StringBuilder();
                sb.Append(Resources.JubileePlaceFirstClampMarkZero);
                // The second clamp goes half a turn from the first; only the wording differs
                // between degree and non-degree units.
                sb.Append(Config.AngleUnit == ImbalanceAngleUnit.Degrees
                    ? String.Format(Resources.JubileePlaceSecondClampAtX, GetLabel(Math.PI))
                    : String.Format(Resources.JubileePlaceSecondClampAtXFromZero, GetLabel(Math.PI)));
                return sb.ToString();
            }
        }

        #endregion

        #region Methods

        public void Reset()
        {
            Weights = new List<WeightPlacementPoint>();
        }

        #region Set Phase Methods

        /// <summary>
        /// Asking for a pull of exactly twice the trial weight makes the ratio 1, so the offset is
        /// 0 and both clamps land on trialAngle, which is returned unchanged.
        /// </summary>
        public double SetTrialAngle(double trialAngle)
        {
            Reset();
            // Determine final angle
            Tuple<double, double> angles = SetCalibrationVector(
                Vector.PolarVector(trialAngle, Config.TrialWeight * 2.0),
                Config.TrialWeight);

            // Add Weights
            _weights = new List<WeightPlacementPoint>(new[]
            {
                new WeightPlacementPoint(angles.Item1, GetLabel(angles.Item1)) {Color = TrialWeightColor},
                new WeightPlacementPoint(angles.Item2, GetLabel(angles.Item2)) {Color = TrialWeightColor}
            });

            return trialAngle;
        }

        public string GetTrialWeightText()
        {
            // Reads both entries, so one of the set methods must have filled Weights first. When
            // both labels match, as after a trial, a single "both clips" message is used.
            return string.Compare(_weights[0].Label, _weights[1].Label, StringComparison.InvariantCulture) == 0
                ? string.Format(Resources.JubileePlaceBothClipsAt,
                    _weights[0].Label)
                : string.Format(Resources.JubileePlaceFirstClipAtSecondClipAt,
                    _weights[0].Label, _weights[1].Label);
        }

        public string GetRemoveTrialWeightText()
        {
            return string.Empty;
        }

        public void RemoveTrial()
        {
            Reset();
        }

        public void SetCalibrationVector(Vector vector)
        {
            Reset();
            // Determine final angle
            Tuple<double, double> angles = SetCalibrationVector(vector, Config.TrialWeight);

            // Add Weights
            _weights = new List<WeightPlacementPoint>(new[]
            {
                new WeightPlacementPoint(angles.Item1, GetLabel(angles.Item1)) {Color = CalibrationWeightColor},
                new WeightPlacementPoint(angles.Item2, GetLabel(angles.Item2)) {Color = CalibrationWeightColor}
            });
        }

        #endregion

        private String GetLabel(double phase)
        {
            double label = RoundToNearest10(Scale(ProcessingFunctions.RadianToDegree(phase)));
            // The rounded value gets the degree symbol when angles are in degrees, otherwise "mm".
            String unitLabel = Config.AngleUnit == ImbalanceAngleUnit.Degrees ? MelnoZa.Common.Properties.Resources.Units_Degrees_ShortName : "mm";
            return String.Format("{0:##0}{1}", label, unitLabel);
        }


        #endregion

        #endregion
    }
}
