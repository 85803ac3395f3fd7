/*
 * Converts between a correction weight in grams and an imbalance figure in the configured unit,
 * and gives that unit's short symbol. Weight is multiplied by the radius, which is half the given
 * diameter in millimetres, and grams pass through unchanged. For a non-zero radius the two
 * conversion methods undo each other.
 */
using System;
using PropshaftBalancing.Config.Interfaces;

namespace PropshaftBalancing.WeightPlacement
{
    public static class ImbalanceScaling
    {
        #region Constants

        #region Private

        /// <summary>
        /// Millimetres per centimetre, used to turn a radius in mm into cm for the gram-centimetre
        /// case.
        /// </summary>
        private const int _unitsConversionFactor = 10;

        #endregion

        #endregion

        #region Public Static Methods

        public static string GetImbalanceUnitString(ImbalanceMagUnit unit)
        {
            switch (unit) {
                case ImbalanceMagUnit.Grams:
                    return "g";

                case ImbalanceMagUnit.GramCentimeters:
                    return "g·cm";

                case ImbalanceMagUnit.GramMillimeters:
                    return "g·mm";

                default:
                    throw new InvalidOperationException("Invalid imbalance unit");
            }
        }

        /// <summary>
        /// Example: 5 g on a 100 mm diameter gives a radius of 50 mm, so 250 g·mm or 25 g·cm. Any
        /// enum value outside the three cases throws.
        /// </summary>
        public static double WeightToScaledImbalance(double weightInGrams, ImbalanceMagUnit unit, double diameterInMillimeters)
        {
            double radiusInMillimeters = diameterInMillimeters / 2.0;
            switch (unit) {
                case ImbalanceMagUnit.Grams:
                    return weightInGrams;

                case ImbalanceMagUnit.GramCentimeters:
                    return weightInGrams * (radiusInMillimeters / _unitsConversionFactor);

                case ImbalanceMagUnit.GramMillimeters:
                    return weightInGrams * radiusInMillimeters;

                default:
                    throw new InvalidOperationException("Invalid imbalance unit");
            }
        }

        /// <summary>
        /// Divides by the same radius factor, so 25 g·cm on a 100 mm diameter returns 5 g. A zero
        /// diameter gives an infinite or NaN double rather than an exception.
        /// </summary>
        public static double ScaledImbalanceToWeightInGrams(double scaledImbalance, ImbalanceMagUnit unit, double diameterInMillimeters)
        {
            double radiusInMillimeters = diameterInMillimeters / 2.0;
            switch (unit) {
                case ImbalanceMagUnit.Grams:
                    return scaledImbalance;

                case ImbalanceMagUnit.GramCentimeters:
                    return scaledImbalance / (radiusInMillimeters / _unitsConversionFactor);

                case ImbalanceMagUnit.GramMillimeters:
                    return scaledImbalance / radiusInMillimeters;

                default:
                    throw new InvalidOperationException("Invalid imbalance unit");
            }
        }

        #endregion
    }
}
