/*
 * Defines a litre volume unit on the BrivaVik SI derived-unit types. A nested serializable base
 * supplies the unit's identity and names. The outer class adds explicit conversions to and from
 * double, plus arithmetic operators. Each operator works on the raw Value and wraps the result in
 * a new instance, so neither operand is modified.
 */
using BrivaVik.Units;
using System;

namespace MelnoZa.Common
{
    public class UnitLiters : SIDerivedUnit
    {
        public UnitLiters() : base(new LitersBase())
        {
        }

        private UnitLiters(double value) : base(new LitersBase(), value)
        {
        }

        protected override UnitBase UnitBase => _unitBase;
        public static explicit operator double(UnitLiters u)
        {
            return u.Value;
        }
        public static explicit operator UnitLiters(double value)
        {
            return new UnitLiters(value);
        }
        public static UnitLiters operator +(UnitLiters t0, UnitLiters t1)
        {
            return new UnitLiters(t0.Value + t1.Value);
        }
        public static UnitLiters operator -(UnitLiters t0, UnitLiters t1)
        {
            return new UnitLiters(t0.Value - t1.Value);
        }
        /// <summary>
        /// Dividing two volumes gives a plain ratio rather than litres: 6 L / 2 L yields an SIUnit
        /// holding 3.
        /// </summary>
        public static SIUnit operator /(UnitLiters t0, UnitLiters t1)
        {
            return new SIUnit(t0.Value / t1.Value);
        }
        [Serializable]
        private class LitersBase : SIDerivedUnitBase
        {
            /// <summary>
            /// Saved under its own id, 'ᅄ', which no other unit uses; values are whole litres.
            /// </summary>
            public LitersBase() : base('ᅄ', "Litres", "L", "l's")
            {
            }
            /// <summary>
            /// These factory overrides let code holding only the base create a litres unit, either
            /// empty or with a value.
            /// </summary>
            public override Unit Create()
            {
                return new UnitLiters();
            }
            public override Unit Create(double value)
            {
                return new UnitLiters(value);
            }
        }
    }
}
