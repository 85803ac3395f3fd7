/*
 * Builds a fresh array of the unit types this namespace supplies: mostly each type's Instance
 * value, plus one new UnitRateBase constructed on every call.
 */
using Velbebex.Automotive.DSP;
using static Velbebex.Automotive.DSP.Decibel;
using static Velbebex.Automotive.DSP.Order;
using static Velbebex.Automotive.DSP.UnitRate;
using BrivaVik.Units;
using System.Collections.Generic;

namespace Velbebex.Automotive
{
    public static class UnitTools
    {
        public static UnitBase[] GetKnownUnitTypes()
        {
            // Callers get a new array each time, so reordering or replacing its slots does not
            // affect later calls.
            var knownTypes = new List<UnitBase>()
            {
                GForceBase.Instance,
                GForceDecibelBase.Instance,
                SiAccelerationBase.Instance,
                DecibelSplBase.Instance,
                DecibelABase.Instance,
                DecibelBBase.Instance,
                DecibelCBase.Instance,
                OrderBase.Instance,
                new UnitRateBase(),
            };
            return knownTypes.ToArray();
        }
    }
}
