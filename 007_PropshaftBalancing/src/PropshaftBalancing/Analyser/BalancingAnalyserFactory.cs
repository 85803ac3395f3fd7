/*
 * Builds the balance analyser that matches a configuration. It first picks a weight placement from
 * the weight-style interface the configuration implements, then picks the analyser class from the
 * configuration's concrete type or phase interface. A CalibrateConfig is unwrapped only to choose
 * the placement; the analyser still receives the original config object. A null config gives null,
 * and a config that matches no placement or analyser throws ArgumentException.
 */
using PropshaftBalancing.Analyser.Common;
using PropshaftBalancing.Analyser.NoPhase;
using PropshaftBalancing.Analyser.Strobe;
using PropshaftBalancing.Config;
using PropshaftBalancing.Config.Interfaces;
using PropshaftBalancing.Controls;
using PropshaftBalancing.WeightPlacement;
using System;

namespace PropshaftBalancing.Analyser
{
    public static class BalancingAnalyserFactory
    {
        public static IBalanceAnalyser Create(Action<Action> synchronousInvoker, IBalanceUIControl balanceUI, IBalanceConfig config)
        {
            if (config == null)
            {
                return null;
            }

            IBalanceConfig fakestrobebalanceconfig = config is CalibrateConfig calibrateConfig ? calibrateConfig.ToIStrobeBalanceConfig() : config;

            IWeightPlacement weightPlacement;
            // The first matching interface wins, checked as nut, then free, then jubilee, so a
            // config implementing several interfaces gets the earlier placement.
            if (fakestrobebalanceconfig is INutPlacementBalanceConfig nutConfig)
                weightPlacement = new NutWeightPlacement(nutConfig);
            else if (fakestrobebalanceconfig is IFreeWeightBalanceConfig freeConfig)
                weightPlacement = new FreeWeightPlacement(freeConfig);
            else if (fakestrobebalanceconfig is IJubileeWeightBalanceConfig)
                weightPlacement = new JubileeWeightPlacement(fakestrobebalanceconfig);
            else
                throw new ArgumentException("config is not a valid IWeightPlacement", nameof(config));

            // This test must come before the IStrobeBalanceConfig test, because
            // DualNutStrobeBalancingConfig inherits that interface through
            // NutStrobeBalancingConfig. A wrapped dual-nut config inside a CalibrateConfig falls
            // through to the single-plane strobe analyser.
            if (config is DualNutStrobeBalancingConfig dualNutConfig)
            {
                // The second station uses its own position count, numbering direction and start
                // number, but shares the weights, trial weight, split and stacking settings with
                // the first.
                NutWeightPlacement stationTwoWeightPlacement = new NutWeightPlacement(dualNutConfig.AvailableWeights, dualNutConfig.NumberOfPositions2, dualNutConfig.NumberingDirection2, dualNutConfig.StartNumber2, dualNutConfig.TrialWeight, dualNutConfig.SplitWeights, dualNutConfig.MaxNumberOfNutsToStack, dualNutConfig);
                return new StrobeDualPlaneBalancer(synchronousInvoker, balanceUI, config, weightPlacement, stationTwoWeightPlacement);
            }
            else if (config is IStrobeBalanceConfig)
            {
                return new StrobeBalanceAnalyser(synchronousInvoker, balanceUI, config, weightPlacement);
            }
            else if (config is INoPhaseBalanceConfig)
            {
                return new NoPhaseBalanceAnalyser(synchronousInvoker, balanceUI, config, weightPlacement);
            }
            throw new ArgumentException("config is not a valid IBalanceConfig", nameof(config));
        }
    }
}
