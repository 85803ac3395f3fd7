/*
 * Jubilee-weight configuration for strobe balancing. Its LightPhaseOffset is an auto-property that
 * raises no notification.
 */
using PropshaftBalancing.Config.Interfaces;

namespace PropshaftBalancing.Config
{
    public sealed class JubileeStrobeBalanceConfig : BaseBalanceConfig, IJubileeWeightBalanceConfig, IStrobeBalanceConfig
    {
        public JubileeStrobeBalanceConfig()
        {
            WeightStyle = WeightStyle.Jubilee;
        }

        public double LightPhaseOffset
        {
            get; set;
        }
    }
}
