/*
 * Nut-placement configuration that selects NoPhaseBalanceAnalyser.
 */
using PropshaftBalancing.Config.Interfaces;

namespace PropshaftBalancing.Config
{
    public class NutNoPhaseBalanceConfig : NutBalancingConfig, INoPhaseBalanceConfig
    { }
}
