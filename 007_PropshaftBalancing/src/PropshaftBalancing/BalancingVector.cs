/*
 * Holds a DSP Vector for display together with a caption and colour chosen by its
 * BalancingVectorType, an optional imbalance description and a fixed-size flag. The constructor
 * sets every field and the properties only read them, so an instance cannot change after it is
 * built.
 */
using System.Diagnostics;
using System.Drawing;
using Velbebex.Automotive.DSP;
using PropshaftBalancing.Properties;

namespace PropshaftBalancing
{
    /// <summary>
    /// Shows caption and vector together in the debugger instead of the type name.
    /// </summary>
    [DebuggerDisplay("{Caption} - {Vector}")]
    public class BalancingVector
    {
        private readonly string caption;
        private readonly Color color;
        private readonly Vector vector;
        private readonly string imbalanceDescription;
        private readonly bool fixedSize;

        /// <summary>
        /// imbalanceDescription is optional and stays null when the caller leaves it out.
        /// </summary>
        public BalancingVector(BalancingVectorType type, Vector vector, bool fixedSize, string imbalanceDescription = null)
        {
            this.imbalanceDescription = imbalanceDescription;
            this.fixedSize = fixedSize;
            this.vector = vector;
            // Each listed type picks a caption and colour; a type without a case leaves caption
            // null and color at default(Color), which is Color.Empty.
            switch (type)
            {
                case BalancingVectorType.Realtime:
                    this.caption = Resources.BalancingVectorRealtime;
                    this.color = Color.Black;
                    break;
                case BalancingVectorType.OriginalImbalance:
                    this.caption = Resources.OriginalImbalance;
                    this.color = Color.Red;
                    break;
                case BalancingVectorType.IdealCalibrationWeight:
                    this.caption = Resources.BalanceRequiredHere;
                    this.color = Color.Blue;
                    break;
                case BalancingVectorType.FinalImbalance:
                    this.caption = Resources.CaptionFinalBalance;
                    // White sets the final result apart from the black realtime vector and the red
                    // original imbalance.
                    this.color = Color.White;
                    break;
                case BalancingVectorType.FreeRun:
                    this.caption = Resources.BalancingVectorFreeRunResult;
                    this.color = Color.Green;
                    break;
                case BalancingVectorType.TrialVector:
                    // The two trial captions are fixed English text, unlike the other cases, which
                    // read Resources.
                    this.caption = "Trial Vector";
                    this.color = Color.Goldenrod;
                    break;
                case BalancingVectorType.TrialVectorPlusBaseline:
                    this.caption = "Trial Vector Plus Original Imbalance";
                    this.color = Color.Pink;
                    break;
            }
        }

        public string Caption
        {
            get { return this.caption; }
        }

        public Color Color
        {
            get { return this.color; }
        }

        public Vector Vector
        {
            get { return this.vector; }
        }

        /// <summary>
        /// Null unless a description was passed to the constructor.
        /// </summary>
        public string ImbalanceDescription
        {
            get { return this.imbalanceDescription; }
        }

        /// <summary>
        /// Returns the flag given to the constructor unchanged.
        /// </summary>
        public bool FixedSize
        {
            get { return this.fixedSize; }
        }
    }
}
