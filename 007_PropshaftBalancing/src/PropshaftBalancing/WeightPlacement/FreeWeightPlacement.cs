using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Velbebex.Automotive.DSP;
using Velbebex.Common;
using PropshaftBalancing.Config.Interfaces;
using PropshaftBalancing.Properties;

namespace PropshaftBalancing.WeightPlacement
{
    /// <summary>
    /// Places one stack of the available weights (up to MaxNumberOfNutsToStack of them) at exactly
    /// the angle of the correction, with no fixed positions on the shaft.
    /// </summary>
    public class FreeWeightPlacement : FreePlacementBase, IWeightPlacement
    {
        private readonly Weights _weights;
        private WeightPlacementPoint _trialPoint;
        private Vector _vector;

        public FreeWeightPlacement(IFreeWeightBalanceConfig config)
            : base(config)
        {
            _weights = new Weights(config.AvailableWeights, config.MaxNumberOfNutsToStack);
            Weights = new List<WeightPlacementPoint>();
        }

        public List<WeightPlacementPoint> Weights { get; private set; }

        /// <summary>
        /// Ideal and suggested weight at the correction's position, as the nut placement words a
        /// single position.
        /// </summary>
        public string WeightPlacementDescription
        {
            get
            {
                var sb = new StringBuilder();
                WeightPlacementPoint placed = Weights.FirstOrDefault(p => p != _trialPoint && !string.IsNullOrEmpty(p.Weight));
                if (placed == null)
                {
                    sb.AppendLine(AppResources.GetString("NutWeightPlacement_WeightPlacementDescription_No_weights_required", true, false));
                }
                else
                {
                    string label = string.Format(Resources.PropshaftPluginAtLocation, placed.Label);
                    sb.AppendLine(string.Format(Resources.PropshaftPluginIdealBalance, FormatWeight(_vector.Magnitude), label));
                    sb.AppendLine(string.Format(Resources.PropshaftPluginSuggestedBalance, placed.Weight, label));
                }
                return sb.ToString();
            }
        }

        public string SetupText => null;

        /// <summary>
        /// The trial weight goes exactly at the requested angle, which is returned unchanged.
        /// </summary>
        public double SetTrialAngle(double trialAngle)
        {
            RemoveTrial();
            _trialPoint = new WeightPlacementPoint(trialAngle, GetLabel(trialAngle))
            {
                Color = TrialWeightColor,
                Weight = FormatWeight(Config.TrialWeight)
            };
            Weights.Add(_trialPoint);
            return trialAngle;
        }

        /// <summary>
        /// Valid only after SetTrialAngle has set a trial point.
        /// </summary>
        public string GetTrialWeightText() => Resources.MessagePartPlaceBalanceWeight + " "
            + string.Format(Resources.MessageGramsAtLocation, _trialPoint.Weight, _trialPoint.Label);

        public string GetRemoveTrialWeightText()
        {
            return _trialPoint != null
                ? string.Format(Resources.BalanceProcedureRemoveCalibrationWeight, _trialPoint.Weight, _trialPoint.Label)
                : string.Empty;
        }

        public void RemoveTrial()
        {
            if (_trialPoint != null)
            {
                Weights.Remove(_trialPoint);
                _trialPoint = null;
            }
        }

        /// <summary>
        /// Replaces the correction weight with the closest stack not heavier than the vector's
        /// magnitude; a null vector, or one lighter than every stack, places nothing.
        /// </summary>
        public void SetCalibrationVector(Vector vector)
        {
            Weights.RemoveAll(p => p != _trialPoint);
            _vector = vector;
            if (_vector == null)
            {
                return;
            }
            double[] stack = _weights.GetCloseValue(_vector.Magnitude);
            if (stack.Length == 0)
            {
                return;
            }
            Weights.Add(new WeightPlacementPoint(_vector.Phase, GetLabel(_vector.Phase))
            {
                IdealWeight = _vector.Magnitude,
                Weight = FormatWeight(stack.Sum()),
                Color = CalibrationWeightColor
            });
        }

        public void Reset()
        {
            RemoveTrial();
            SetCalibrationVector(null);
        }

        private string GetLabel(double phase)
        {
            double position = Math.Round(Scale(ProcessingFunctions.RadianToDegree(phase)));
            string unit = Config.AngleUnit == ImbalanceAngleUnit.Degrees ? MelnoZa.Common.Properties.Resources.Units_Degrees_ShortName : "mm";
            return string.Format("{0:##0}{1}", position, unit);
        }
    }
}
