/*
 * Pairs a central frequency and a marker label with a Vibration, plus a settable rectangle. Only
 * Rect can change after construction.
 */
using System.Drawing;
using NoiseVibrationHarshness.Vibrations;

namespace NoiseVibrationHarshness.Gui.FrequencyTracker.Controls.FFTLineGraph
{
    public class MarkerBoundBox
    {
        public MarkerBoundBox(double frequency, string marker, Vibration id)
        {
            CentralFrequency = frequency;
            this.marker = marker;
            this.id = id;
        }

        public double CentralFrequency { get; }
        public string Marker => marker;
        public Rectangle Rect { get => rect; set => rect = value; }

        public Vibration Id => id;

        private readonly string marker;
        private Rectangle rect;

        private readonly Vibration id;
    }
}
