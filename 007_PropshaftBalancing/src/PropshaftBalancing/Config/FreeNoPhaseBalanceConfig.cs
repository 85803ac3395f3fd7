/*
 * Free-weight configuration without phase measurement. Its interfaces lead the factory to
 * FreeWeightPlacement and NoPhaseBalanceAnalyser. Nut stacking defaults to 2 and raises
 * PropertyChanged when changed.
 */
using PropshaftBalancing.Config.Interfaces;

namespace PropshaftBalancing.Config
{
    public sealed class FreeNoPhaseBalanceConfig : BaseBalanceConfig, IFreeWeightBalanceConfig, INoPhaseBalanceConfig
    {
        private int _numberOfNutsToStack = 2;
        public FreeNoPhaseBalanceConfig()
        {
            WeightStyle = WeightStyle.Free;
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
