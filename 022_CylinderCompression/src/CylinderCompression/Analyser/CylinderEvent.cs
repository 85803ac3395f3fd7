/*
 * Pairs the time of one cylinder event with its voltage difference.
 */
using BrivaVik.Units;
using System.Diagnostics;

namespace CylinderCompression.Analyser
{
    [DebuggerDisplay("CylinderEvent: {Time} {VoltageDiff} ({PeakPressure})")]
    public struct CylinderEvent
    {
        public Time Time;
        public Voltage VoltageDiff;
    }
}
