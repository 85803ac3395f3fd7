/*
 * Free-weight configuration for strobe balancing, with FreeWeightPlacement and
 * StrobeBalanceAnalyser chosen by the factory. Nut stacking defaults to 2.
 */
using PropshaftBalancing.Config.Interfaces;

namespace PropshaftBalancing.Config
{
    public sealed class FreeStrobeBalanceConfig : BaseBalanceConfig, IFreeWeightBalanceConfig, IStrobeBalanceConfig
    {
        private int _numberOfNutsToStack = 2;
        public FreeStrobeBalanceConfig()
        {
            WeightStyle = WeightStyle.Free;
        }

        /// <summary>
        /// An auto-property, so changes raise no PropertyChanged.
        /// </summary>
        public double LightPhaseOffset
        {
            get; set;
        }

        public int MaxNumberOfNutsToStack
        {
            get { return _numberOfNutsToStack; }
            set
            {
                if (value == _numberOfNutsToStack) return;
                _numberOfNutsToStack = value;
                OnPropertyChanged("MaxNumberOfNutsToStack");
            }
        }
    }
}
