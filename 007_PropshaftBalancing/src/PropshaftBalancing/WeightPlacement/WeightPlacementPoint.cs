/*
 * One position on the component: a fixed phase and label plus changeable display state, namely its
 * colour, the shown weight text and the exact ideal mass.
 */
using System.Drawing;

namespace PropshaftBalancing.WeightPlacement
{
    [System.Diagnostics.DebuggerDisplay("{Label} - {Weight}")]
    public class WeightPlacementPoint
    {
        #region WeightPlacementPoint

        private readonly Color _defaultColour = Color.Black;
        private readonly string _label;
        private readonly double _phase;
        private Color _color;
        private string _weight;
        private double _idealWeight;

        public WeightPlacementPoint(double phase, string label)
        {
            _phase = phase;
            _label = label;
            Color = _defaultColour;
        }

        public string Label => _label;

        public double Phase => _phase;

        public Color Color
        {
            get => _color;
            set => _color = value;
        }

        public string Weight
        {
            get => _weight;
            set => _weight = value;
        }

        public double IdealWeight
        {
            get => _idealWeight;
            set => _idealWeight = value;
        }

        /// <summary>
        /// Resets only the shown text and colour; IdealWeight keeps its last value. Weight is null
        /// until it is first set or cleared.
        /// </summary>
        public void Clear()
        {
            Weight = string.Empty;
            Color = _defaultColour;
        }

        #endregion
    }
}
