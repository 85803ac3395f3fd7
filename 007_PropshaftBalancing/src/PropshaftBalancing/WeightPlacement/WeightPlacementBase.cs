/*
 * Holds the balance configuration shared by placement classes and formats masses. Grams are
 * converted to the configured imbalance unit both for display and for the high and low threshold
 * checks.
 */
using PropshaftBalancing.Config.Interfaces;

namespace PropshaftBalancing.WeightPlacement
{
    public class WeightPlacementBase
    {
        private readonly IBalanceConfig _config;

        public WeightPlacementBase(IBalanceConfig config)
        {
            _config = config;
        }

        protected IBalanceConfig Config => _config;

        private string _weightUnitString => ImbalanceScaling.GetImbalanceUnitString(Config.MagUnit);

        public virtual string FormatWeight(double weightInGrams)
        {
            return weightInGrams.ToString("#0.0g");
        }

        public virtual string FormatImbalance(double weightInGrams)
        {
            // Example: 10 g on an 80 mm diameter in gram-centimetres shows as 40.0g·cm, whereas
            // FormatWeight shows plain grams with one decimal.
            return string.Format("{0:#0.0}{1}", WeightToScaledImbalance(weightInGrams), _weightUnitString);
        }

        public virtual string FormatImbalanceNoScale(double imbalance)
        {
            return string.Format("{0:#0.0}{1}", imbalance, _weightUnitString);
        }

        public bool IsFinalImbalanceTooHigh(double weightInGrams)
        {
            // Thresholds are compared in the scaled unit, so they must be given in the same unit
            // as MagUnit.
            return WeightToScaledImbalance(weightInGrams) > Config.InbalanceHighThresh;
        }

        public bool IsFinalImbalanceTooLow(double weightInGrams)
        {
            return WeightToScaledImbalance(weightInGrams) < Config.InbalanceLowThresh;
        }

        private double WeightToScaledImbalance(double weightInGrams)
        {
            return ImbalanceScaling.WeightToScaledImbalance(weightInGrams, Config.MagUnit, Config.Diameter);
        }
    }
}
