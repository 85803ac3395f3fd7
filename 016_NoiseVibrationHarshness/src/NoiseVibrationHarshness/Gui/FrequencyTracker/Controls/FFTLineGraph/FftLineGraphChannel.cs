/*
 * Holds one signal plotted on the FFT line graph, together with its drawing colour and brush, axis
 * units, display name, read-only flag and its own set of real-time frequency markers. The vertical
 * range comes from a stack. Callers push and pop ranges, and the top entry overrides the default
 * range until the stack is empty. Pixel points computed for the signal line are cached in
 * SignalLinePoints. Callers flag them with MarkSignalLinePointsAsOutdated, and
 * ClearSignalLinePointsIfOutdated then drops them, leaving null for the next reader.
 */
using System.Collections.Generic;
using System.Drawing;
using Velbebex.Automotive.DSP;
using BrivaVik.Ranges;
using BrivaVik.Signals;
using BrivaVik.Units;

namespace NoiseVibrationHarshness.Gui.FrequencyTracker.Controls.FFTLineGraph
{
    public class FftLineGraphChannel
    {
        public FftLineGraphChannel(Color color)
        {
            this.color = color;
            // With null units, IsAccelerometerChannel returns false, and the collection lookups by
            // Y units never match this channel.
            XAxisUnits = null;
            YAxisUnits = null;
            brush = new SolidBrush(color);
            // A channel built from a colour alone stays inactive until Data is assigned.
            Active = false;
        }

        public FftLineGraphChannel(Color color, SignalF data, string name, bool readOnly = false) : this(color)
        {
            Data = data;
            this.name = name;
            this.readOnly = readOnly;
            Active = true;
        }

        public UnitBase XAxisUnits { get; set; }
        public SIUnitBase YAxisUnits { get; set; }

        public Color Color => color;

        public SignalF Data
        {
            get { return data; }
            set
            {
                // Any assignment, including null, marks the channel active.
                Active = true;
                data = value;
            }
        }

        public int Length => data.Length;
        public Brush Brush => brush;

        /// <summary>
        /// With no data, the X range collapses to 0..0 instead of throwing.
        /// </summary>
        public RangeD Range => data?.RangeX ?? new RangeD(0, 0);

        public RangeD RangeY
        {
            // The setter only replaces the default, so a new default stays hidden while any pushed
            // range remains on the stack.
            get => YAxisRangeStack.Count == 0 ? YAxisDefaultRangeY : PeekYRange();
            set => YAxisDefaultRangeY = value;
        }

        public RangeD SignalRangeY => data.RangeY;

        public RealTimeFrequencyMarkers RealTimeFrequencyMarkers => realTimeFrequencyMarkers;

        public Rectangle ClickableRectangle { get => clickableRectangle; set => clickableRectangle = value; }

        public bool Active { get => active; set => active = value; }

        public bool RangeStackEmpty => YAxisRangeStack.Count == 0;

        public PointF[] SignalLinePoints { get => signalLinePoints; set => signalLinePoints = value; }

        public bool SignalLinePointsAreOutdated { get => signalLinePointsAreOutdated; private set => signalLinePointsAreOutdated = value; }

        public string Name => name;

        public bool ReadOnly => readOnly;

        public void PushRange(RangeD rangeY)
        {
            YAxisRangeStack.Push(rangeY);
        }

        /// <summary>
        /// Stack.Pop throws InvalidOperationException on an empty stack, so check RangeStackEmpty
        /// first; PeekYRange has the same precondition.
        /// </summary>
        public RangeD PopYRange()
        {
            return YAxisRangeStack.Pop();
        }

        public RangeD PeekYRange()
        {
            return YAxisRangeStack.Peek();
        }

        public void MarkSignalLinePointsAsOutdated()
        {
            SignalLinePointsAreOutdated = true;
        }

        public void ClearSignalLinePointsIfOutdated()
        {
            // It clears only when a mark is pending, and then resets the flag, so a later clear
            // needs a new mark.
            if (!SignalLinePointsAreOutdated)
                return;

            SignalLinePoints = null;
            SignalLinePointsAreOutdated = false;
        }

        public bool IsAccelerometerChannel()
        {
            return YAxisUnits is not null && AccelerationUnitConverter.IsAcceleration(YAxisUnits);
        }

        private SignalF data;
        private readonly Stack<RangeD> YAxisRangeStack = new Stack<RangeD>();
        private readonly Color color;
        /// <summary>
        /// Used whenever the range stack is empty, so a fresh channel spans 0 to 0.001 vertically.
        /// </summary>
        private RangeD YAxisDefaultRangeY = new RangeD(0.0, 0.001);
        private readonly Brush brush;
        private readonly RealTimeFrequencyMarkers realTimeFrequencyMarkers = new RealTimeFrequencyMarkers();
        private Rectangle clickableRectangle;
        private bool active;

        private PointF[] signalLinePoints;

        private bool signalLinePointsAreOutdated;
        
        private readonly string name;
        private readonly bool readOnly;
    }
}
