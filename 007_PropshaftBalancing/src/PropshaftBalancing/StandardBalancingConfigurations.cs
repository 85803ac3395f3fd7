/*
 * Supplies preset balancing configurations as static properties; each getter builds a new object
 * per access, so a caller can change one without affecting later reads, and Default simply returns
 * M156Prop. Four of the five builders set speed target and range, thresholds, capture count and
 * weight-position numbering; they differ in config type, weight sizes, trial weight, speed and
 * limits.
 */
using PropshaftBalancing.Config.Interfaces;
using PropshaftBalancing.Config;

namespace PropshaftBalancing
{
    public static class StandardBalancingConfigurations
    {
        public static IBalanceConfig Default { get { return (M156Prop); } }

        /// <summary>
        /// The only preset typed BaseBalanceConfig and the only one that sets MagUnit, here to
        /// gram-centimetres; the others leave MagUnit at their config type's default.
        /// </summary>
        public static BaseBalanceConfig GMFlange
        {
            get
            {
                var config = new NutNoPhaseBalanceConfig();

                config.Description = "Pinion Flange Trial Balance";
                // Only the 1.5 weight size is offered, one third of the 4.5 trial weight.
                config.AvailableWeights = new[] { 1.5 };
                config.TrialWeight = 4.5;
                config.DesiredRPM = 2400;
                config.DesiredRPMRange = 400;
                config.MagUnit = ImbalanceMagUnit.GramCentimeters;

                // Its limits of 10 and 150 are far wider than the 2.1 and 10 of the propshaft
                // presets.
                config.InbalanceLowThresh = 10;
                config.InbalanceHighThresh = 150;
                config.NumberOfCaptures = 15;
                config.NumberOfPositions = 6;
                config.NumberingDirection = NumberingDirection.CounterClockwise;
                config.SplitWeights = true;
                config.StartNumber = 1;

                return config;
            }
        }

        public static IBalanceConfig M156Prop
        {
            get
            {
                var config = new NutNoPhaseBalanceConfig();
                config.Description = "";
                config.AvailableWeights = new[] { 0.5, 1.0, 1.5, 3.0, 4.5, 6.0, 7.5 };
                config.TrialWeight = 4.5;
                config.DesiredRPM = 3500;
                config.DesiredRPMRange = 400;
                config.InbalanceLowThresh = 2.1;
                config.NumberOfCaptures = 30;
                config.NumberOfPositions = 6;
                config.NumberingDirection = NumberingDirection.CounterClockwise;
                config.SplitWeights = true;
                config.StartNumber = 1;
                config.InbalanceHighThresh = 10;
                return config;
            }
        }

        /// <summary>
        /// Same numbers as M156Prop, but built as NutStrobeBalancingConfig with a description and
        /// LightPhaseOffset 0.
        /// </summary>
        public static IBalanceConfig BratatraProp
        {
            get
            {
                var config = new NutStrobeBalancingConfig();
                config.Description = "Bratatra Propshaft";
                config.AvailableWeights = new[] { 0.5, 1.0, 1.5, 3.0, 4.5, 6.0, 7.5 };
                config.TrialWeight = 4.5;
                config.DesiredRPM = 3500;
                config.DesiredRPMRange = 400;
                config.LightPhaseOffset = 0;
                config.InbalanceLowThresh = 2.1;
                config.NumberOfCaptures = 30;
                config.NumberOfPositions = 6;
                config.NumberingDirection = NumberingDirection.CounterClockwise;
                config.SplitWeights = true;
                config.StartNumber = 1;
                config.InbalanceHighThresh = 10;
                return config;
            }
        }

        /// <summary>
        /// Reuses the Bratatra Propshaft description but sets only weights, trial weight, speed,
        /// low threshold and captures; positions, numbering, split weights, start number and high
        /// threshold keep NutNoPhaseBalanceConfig's defaults. Its 4.5 trial weight is not among the
        /// listed 1, 2, 4, 6 and 8.
        /// </summary>
        public static IBalanceConfig NewTrialWeightOne
        {
            get
            {
                var config = new NutNoPhaseBalanceConfig();
                config.Description = "Bratatra Propshaft";
                config.AvailableWeights = new[] { 1.0, 2.0, 4.0, 6.0, 8.0 };
                config.TrialWeight = 4.5;
                config.DesiredRPM = 3500;
                config.DesiredRPMRange = 400;
                config.InbalanceLowThresh = 2.1;
                config.NumberOfCaptures = 30;
                return config;
            }
        }

        /// <summary>
        /// Differs from BratatraProp in a 20.0 trial weight above the largest 7.5 weight, 3000 RPM,
        /// 25 captures, three positions, numbering from 0, and limits of 6.0 and 100.
        /// </summary>
        public static IBalanceConfig Clutch
        {
            get
            {
                var config = new NutStrobeBalancingConfig();
                config.Description = "Bratatra Clutch";
                config.AvailableWeights = new[] { 0.5, 1.0, 1.5, 3.0, 4.5, 6.0, 7.5 };
                config.TrialWeight = 20.0;
                config.DesiredRPM = 3000;
                config.DesiredRPMRange = 400;
                config.LightPhaseOffset = 0;
                config.InbalanceLowThresh = 6.0;
                config.NumberOfCaptures = 25;
                config.NumberOfPositions = 3;
                config.NumberingDirection = NumberingDirection.CounterClockwise;
                config.SplitWeights = true;
                config.StartNumber = 0;
                config.InbalanceHighThresh = 100;
                return config;
            }
        }
    }
}
