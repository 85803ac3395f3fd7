/*
 * Nut-placement configuration for strobe balancing. LightPhaseOffset notifies subscribers only
 * when its value changes.
 */
using System;
using PropshaftBalancing.Config.Interfaces;

namespace PropshaftBalancing.Config
{
    public class NutStrobeBalancingConfig : NutBalancingConfig, IStrobeBalanceConfig
    {
        private double _lightPhaseOffset;

        public double LightPhaseOffset
        {
            get { return _lightPhaseOffset; }
            set
            {
                if (value.Equals(_lightPhaseOffset)) return;
                _lightPhaseOffset = value;
                OnPropertyChanged("LightPhaseOffset");
            }
        }
    }
}
