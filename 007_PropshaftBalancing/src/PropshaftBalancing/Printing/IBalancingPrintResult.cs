/*
 * Read-only result of a balancing run for printing: pass and no-balance flags, original and final
 * imbalance vectors, thresholds, and the weight placement used.
 */
using Velbebex.Automotive.DSP;
using PropshaftBalancing.WeightPlacement;

namespace PropshaftBalancing.Printing
{
    public interface IBalancingPrintResult
    {
        bool Passed { get; }
        bool NoBalanceRequired { get; }
        Vector OriginalImbalanceVector { get; }
        Vector FinalImbalanceVector { get; }
        double InbalanceHighThresh { get; }
        string WeightPlacementDescription { get; }
        double InbalanceLowThresh { get; }
        IWeightPlacement WeightPlacement { get; }
    }
}
