/*
 * Plain settable record of one balancing outcome, read by the print document to choose and fill
 * its page sections.
 */
using Velbebex.Automotive.DSP;
using PropshaftBalancing.WeightPlacement;

namespace PropshaftBalancing.Printing { 
    public class BalancingPrintResult : IBalancingPrintResult {
        private bool passed;
        private bool noBalanceRequired;
        private Vector originalImbalanceVector;
        /// <summary>
        /// Its phase may be NaN, in which case the printout leaves out the final angle row.
        /// </summary>
        private Vector finalImbalanceVector;
        private double inbalanceHighThresh;
        private string weightPlacementDescription;
        /// <summary>
        /// Printed in the threshold message when the checked imbalance is not too high.
        /// </summary>
        private double inbalanceLowThresh;
        /// <summary>
        /// Formats imbalance magnitudes and decides whether an imbalance exceeds its limit; the
        /// print document calls it on every page and expects it to be set.
        /// </summary>
        private IWeightPlacement weightPlacement;

        public bool Passed {
            get { return passed; }
            set { passed = value; }
        }

        public bool NoBalanceRequired {
            get { return noBalanceRequired; }
            set { noBalanceRequired = value; }
        }

        public Velbebex.Automotive.DSP.Vector OriginalImbalanceVector {
            get { return originalImbalanceVector; }
            set { originalImbalanceVector = value; }
        }

        public Velbebex.Automotive.DSP.Vector FinalImbalanceVector {
            get { return finalImbalanceVector; }
            set { finalImbalanceVector = value; }
        }

        public double InbalanceHighThresh {
            get { return inbalanceHighThresh; }
            set { inbalanceHighThresh = value; }
        }

        public string WeightPlacementDescription {
            get { return weightPlacementDescription; }
            set { weightPlacementDescription = value; }
        }

        public double InbalanceLowThresh {
            get { return inbalanceLowThresh; }
            set { inbalanceLowThresh = value; }
        }

        public IWeightPlacement WeightPlacement {
            get { return weightPlacement; }
            set { weightPlacement = value; }
        }
    }
}
