/*
 * Adds a second nut station to the nut strobe configuration: its own numbering direction, position
 * count and start number, each raising PropertyChanged on change. The factory builds a second nut
 * placement from these values plus the first station's shared weight settings, and creates a
 * dual-plane strobe balancer.
 */
using PropshaftBalancing.Config.Interfaces;

namespace PropshaftBalancing.Config
{
    public class DualNutStrobeBalancingConfig : NutStrobeBalancingConfig
    {
        private NumberingDirection _numberingDirection2;
        private int _numberOfPositions2;
        private int _startNumber2;
        public NumberingDirection NumberingDirection2
        {
            get { return _numberingDirection2; }
            set
            {
                if (value == _numberingDirection2) return;
                _numberingDirection2 = value;
                OnPropertyChanged("NumberingDirection2");
            }
        }

        public int NumberOfPositions2
        {
            get { return _numberOfPositions2; }
            set
            {
                if (value == _numberOfPositions2) return;
                _numberOfPositions2 = value;
                OnPropertyChanged("NumberOfPositions2");
            }
        }

        public int StartNumber2
        {
            get { return _startNumber2; }
            set
            {
                if (value == _startNumber2) return;
                _startNumber2 = value;
                OnPropertyChanged("StartNumber2");
            }
        }
    }
}
