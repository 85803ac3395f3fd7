/*
 * Recognises the four decibel sound-pressure units (SPL, A, B and C) and converts values to and
 * from dB(SPL) at 1 kHz. For any of these units the value passes through unchanged. Any other unit
 * throws.
 */
using System;
using BrivaVik.Units;

namespace Velbebex.Automotive.DSP
{
    public static class SoundPressureUnitExtensions
    {
        public static bool IsSoundPressure(this UnitBase unit)
        {
            return unit is Decibel.DecibelSplBase
                   || unit is Decibel.DecibelABase
                   || unit is Decibel.DecibelBBase
                   || unit is Decibel.DecibelCBase;
        }

        public static double ConvertToDecibelSplAt1KHz(this UnitBase unit, double value)
        {
            if (unit.IsSoundPressure())
            {
                // The value is returned as it is, so dB(A), dB(B) and dB(C) readings are treated
                // as equal to dB(SPL), with no weighting correction.
                return value;
            }
            throw new Exception($"Cannot convert from {unit.Symbol} to dB(SPL).");
        }

        public static double ConvertFromDecibelSplAt1KHz(this UnitBase unit, double value)
        {
            if (unit.IsSoundPressure())
            {
                return value;
            }

            throw new Exception($"Cannot convert from dB(SPL) to {unit.Symbol}.");
        }
    }



  
}
