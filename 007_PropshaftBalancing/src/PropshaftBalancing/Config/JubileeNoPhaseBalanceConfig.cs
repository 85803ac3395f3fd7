/*
 * Jubilee-weight configuration without phase measurement, selecting JubileeWeightPlacement and
 * NoPhaseBalanceAnalyser.
 */
using PropshaftBalancing.Config.Interfaces;

namespace PropshaftBalancing.Config
{
    public class JubileeNoPhaseBalanceConfig : BaseBalanceConfig, IJubileeWeightBalanceConfig, INoPhaseBalanceConfig
    {
        public JubileeNoPhaseBalanceConfig()
        {
            WeightStyle = WeightStyle.Jubilee;
        }
    }
}
