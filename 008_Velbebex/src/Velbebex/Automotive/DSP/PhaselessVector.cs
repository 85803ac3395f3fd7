/*
 * A Vector built from a magnitude alone, with the other three constructor values set to NaN.
 */
using System.Diagnostics;

namespace Velbebex.Automotive.DSP
{
    [DebuggerDisplay("Phase = {ProcessingFunctions.RadianToDegree(Phase)} degrees, Magnitude = {Magnitude}")]
    public class PhaselessVector : Vector
    {
        public PhaselessVector(double magnitude) : base(double.NaN, double.NaN, double.NaN, magnitude)
        {
        }
    }
}
