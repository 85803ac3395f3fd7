/*
 * Nut-placement settings shared by the nut strobe and no-phase configurations: position count,
 * start number, weight splitting and how many nuts may be stacked (2 by default). Each setter
 * raises PropertyChanged only on a real change. The factory passes this config to
 * NutWeightPlacement.
 */
using PropshaftBalancing.Config.Interfaces;

namespace PropshaftBalancing.Config
{
    public class NutBalancingConfig : BaseBalanceConfig, INutPlacementBalanceConfig
    {
        private int _numberOfPositions;
        private int _startNumber;
        private bool _splitWeights;

        /// <summary>
        /// Always Nut. Assignments are ignored and raise nothing, including the base constructor's.
        /// </summary>
        public override WeightStyle WeightStyle
        {
            get { return WeightStyle.Nut; }
            set { }
        }

        public int NumberOfPositions
        {
            get { return _numberOfPositions; }
            set
            {
                if (value == _numberOfPositions) return;
                _numberOfPositions = value;
                OnPropertyChanged("NumberOfPositions");
            }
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

        public int StartNumber
        {
            get { return _startNumber; }
            set
            {
                if (value == _startNumber) return;
                _startNumber = value;
                OnPropertyChanged("StartNumber");
            }
        }

        public bool SplitWeights
        {
            get { return _splitWeights; }
            set
            {
                if (value.Equals(_splitWeights)) return;
                _splitWeights = value;
                OnPropertyChanged("SplitWeights");
            }
        }

        /// <summary>
        /// The initializer runs before any constructor body, so the default 2 applies even though
        /// the field is declared last.
        /// </summary>
        private int _numberOfNutsToStack = 2;
    }
}
