/*
 * A balancing category that also carries a password string and a default balance configuration.
 */
using System;

namespace PropshaftBalancing
{
    public class AdvancedCategory : BalancingCategory
    {
        public String Password { get; set; }
        public PropshaftBalancing.Config.BaseBalanceConfig Defaults { get; set; }
    }
}
