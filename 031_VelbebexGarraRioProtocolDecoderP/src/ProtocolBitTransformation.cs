using System;

namespace Velbebex.GarraRio.ProtocolDecoderPlugins
{
    /// <summary>
    /// Definition of Bit Transformation (e.g. NZR Level)
    /// </summary>
    [Serializable]
    public class ProtocolBitTransformation : IProtocolBitEncodingTransformation
    {
        /// <summary>The change in logic level being tested for</summary>
        public SignalEdge PrimaryEdge { get; private set; }
        /// <summary>The minimum width of a high pulse</summary>
        public float LogicHIGHPulseWidthMin { get; private set; }
        /// <summary>The minimum width of a low pulse</summary>
        public float LogicLOWPulseWidthMin { get; private set; }
        /// <summary>The maximum width of a high pulse</summary>
        public float LogicHIGHPulseWidthMax { get; private set; }
        /// <summary>The maximum width of a low pulse</summary>
        public float LogicLOWPulseWidthMax { get; private set; }

        /// <summary>Create protocol bit transformation</summary>
        /// <param name="primaryEdge">The logical change to test for</param>
        /// <param name="logicHIGHPulseMin">The minimum width of a high pulse</param>
        /// <param name="logicLOWPulseMin">The minimum width of a low pulse</param>
        /// <param name="logicHIGHPulseMax">The maximum width of a high pulse</param>
        /// <param name="logicLOWPulseMax">The maximum width of a low pulse</param>
        public ProtocolBitTransformation(SignalEdge primaryEdge, float logicHIGHPulseMin, float logicLOWPulseMin, float logicHIGHPulseMax = float.NaN, float logicLOWPulseMax = float.NaN)
        {
            // Only the two minimum widths are required. The maximum widths default to NaN, so a
            // caller that passes just the edge and minimums gets NaN for both upper bounds. Any
            // comparison against NaN is false, so consumers must test for NaN explicitly rather
            // than relying on a range check.
            PrimaryEdge = primaryEdge;
            // The high and low widths are stored separately because a transformation may accept
            // pulses of different lengths for each level.
            LogicHIGHPulseWidthMin = logicHIGHPulseMin;
            LogicLOWPulseWidthMin = logicLOWPulseMin;
            LogicHIGHPulseWidthMax = logicHIGHPulseMax;
            LogicLOWPulseWidthMax = logicLOWPulseMax;
        }
    }
}
