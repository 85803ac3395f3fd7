/*
 * Contract for a weight placement scheme. It holds the weight points, supplies setup and
 * trial-weight text, formats weights and imbalances, and judges whether a final imbalance is too
 * high or too low.
 */
using System.Collections.Generic;
using Velbebex.Automotive.DSP;
using PropshaftBalancing.Printing;

namespace PropshaftBalancing.WeightPlacement
{
    public interface IWeightPlacement
    {
        List<WeightPlacementPoint> Weights { get; }
        string WeightPlacementDescription { get; }
        /// <summary>
        /// BalanceMessageWriter prints this only when it is not null.
        /// </summary>
        string SetupText { get; }
        double SetTrialAngle(double trialAngle);
        string GetTrialWeightText();
        string GetRemoveTrialWeightText();
        void RemoveTrial();
        void SetCalibrationVector(Vector vector);
        string FormatWeight(double weightInGrams);
        string FormatImbalance(double weightInGrams);
        string FormatImbalanceNoScale(double imbalance);
        bool IsFinalImbalanceTooHigh(double weightInGrams);
        bool IsFinalImbalanceTooLow(double weightInGrams);
        void Reset();
    }
}
