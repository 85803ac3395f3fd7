/*
 * Represents a quantity whose unit is built from products and quotients of SI base units, and does
 * the arithmetic that combines such quantities. Addition and subtraction keep the left operand's
 * unit base and only combine the values. Multiplication and division first flatten both operands
 * into numerator and denominator lists of base-unit factors and merge those lists. The merged
 * lists go to SIDerivedUnits.Create, which cancels common factors and returns a shared unit base
 * whose Create(double) builds the result. That base may reduce to a single base unit, so products
 * and quotients are typed SIUnit rather than SIDerivedUnit.
 */
using System;
using System.Collections.Generic;

namespace BrivaVik.Units
{
    public class SIDerivedUnit : SIUnit
    {
        #region Static operators

        /// <summary>
        /// Negation works on a clone, so the operand is left unchanged and the result shares its
        /// unit base.
        /// </summary>
        public static SIDerivedUnit operator -(SIDerivedUnit u)
        {
            SIDerivedUnit temp = u.Clone();
            temp._value = -temp._value;
            return temp;
        }

        /// <summary>
        /// Operands count as compatible when their runtime types are equal; the unit bases
        /// themselves are not compared. The sum takes u0's unit base through the clone, so 2 plus 3
        /// gives 5 in u0's unit.
        /// </summary>
        public static SIDerivedUnit operator +(SIDerivedUnit u0, SIDerivedUnit u1)
        {
            if (u0 == null)
            {
                throw new ArgumentNullException("unit0");
            }
            else if (u1 == null)
            {
                throw new ArgumentNullException("unit1");
            }
            else if (u0.GetType() == u1.GetType())
            {
                SIDerivedUnit temp = u0.Clone();
                temp._value = u0._value + u1._value;
                return temp;
            }
            else
            {
                throw new Exception("Type " + u0.GetType() + " is not compatible with type "
                                                            + u1.GetType() + ".");
            }
        }

        /// <summary>
        /// Same checks as addition; the difference keeps u0's unit base, so 5 minus 3 gives 2 in
        /// u0's unit.
        /// </summary>
        public static SIDerivedUnit operator -(SIDerivedUnit u0, SIDerivedUnit u1)
        {
            if (u0 == null)
            {
                throw new ArgumentNullException("unit0");
            }
            else if (u1 == null)
            {
                throw new ArgumentNullException("unit1");
            }
            else if (u0.GetType() == u1.GetType())
            {
                SIDerivedUnit temp = u0.Clone();
                temp._value = u0._value - u1._value;
                return temp;
            }
            else
            {
                throw new Exception("Type " + u0.GetType() + " is not compatible with type "
                                                            + u1.GetType() + ".");
            }
        }

        /// <summary>
        /// Resolves to the Multiply overload taking two SIDerivedUnit values, which sorts the
        /// merged factor lists.
        /// </summary>
        public static SIUnit operator *(SIDerivedUnit u0, SIDerivedUnit u1)
        {
            return Multiply(u0, u1);
        }

        public static SIUnit operator *(SIDerivedUnit u0, SIBaseUnit u1)
        {
            return Multiply(u0, u1);
        }

        /// <summary>
        /// The operands are swapped to reuse Multiply(SIDerivedUnit, SIBaseUnit), because the
        /// product of the factors and of the values does not depend on order.
        /// </summary>
        public static SIUnit operator *(SIBaseUnit u0, SIDerivedUnit u1)
        {
            return Multiply(u1, u0);
        }

        /// <summary>
        /// Resolves to Divide(SIDerivedUnit, SIDerivedUnit), which cross-merges the factor lists.
        /// </summary>
        public static SIUnit operator /(SIDerivedUnit u0, SIDerivedUnit u1)
        {
            return Divide(u0, u1);
        }

        #endregion

        #region Static functions

        /// <summary>
        /// General form for any two SIUnit values. A base unit contributes itself as a one-factor
        /// numerator with an empty denominator, while a derived unit contributes copies of its Mul
        /// and Div arrays. Numerators and denominators are concatenated in operand order without
        /// sorting, and the values are multiplied.
        /// </summary>
        public static SIUnit Multiply(SIUnit u0, SIUnit u1)
        {
            SIBaseUnitBase[] nom0 = null;
            SIBaseUnitBase[] denom0 = null;
            if (u0.Base is SIBaseUnitBase)
            {
                nom0 = new SIBaseUnitBase[] { (SIBaseUnitBase)u0.Base };
                denom0 = new SIBaseUnitBase[] { };
            }
            else if (u0.Base is SIDerivedUnitBase)
            {
                nom0 = ((SIDerivedUnitBase)u0.Base).Mul;
                denom0 = ((SIDerivedUnitBase)u0.Base).Div;
            }

            SIBaseUnitBase[] nom1 = null;
            SIBaseUnitBase[] denom1 = null;
            if (u1.Base is SIBaseUnitBase)
            {
                nom1 = new SIBaseUnitBase[] { (SIBaseUnitBase)u1.Base };
                denom1 = new SIBaseUnitBase[] { };
            }
            else if (u1.Base is SIDerivedUnitBase)
            {
                nom1 = ((SIDerivedUnitBase)u1.Base).Mul;
                denom1 = ((SIDerivedUnitBase)u1.Base).Div;
            }

            SIBaseUnitBase[] nom = new SIBaseUnitBase[nom0.Length + nom1.Length];
            nom0.CopyTo(nom, 0);
            nom1.CopyTo(nom, nom0.Length);

            SIBaseUnitBase[] denom = new SIBaseUnitBase[denom0.Length + denom1.Length];
            denom0.CopyTo(denom, 0);
            denom1.CopyTo(denom, denom0.Length);

            // SIDerivedUnits.Create returns the reduced unit base, which may be a single base unit
            // after cancelling; its Create(double) builds the result quantity.
            return (SIUnit)SIDerivedUnits.Create(nom, denom).Create(u0.Value * u1.Value);
        }

        /// <summary>
        /// Numerators merge with numerators and denominators with denominators; _Multiply sorts
        /// each result, so the factor order does not depend on operand order.
        /// </summary>
        public static SIUnit Multiply(SIDerivedUnit u0, SIDerivedUnit u1)
        {
            SIBaseUnitBase[] nom = _Multiply(((SIDerivedUnitBase)u0.Base).Mul, ((SIDerivedUnitBase)u1.Base).Mul);
            SIBaseUnitBase[] denom = _Multiply(((SIDerivedUnitBase)u0.Base).Div, ((SIDerivedUnitBase)u1.Base).Div);

            return (SIUnit)SIDerivedUnits.Create(nom, denom).Create(u0._value * u1._value);
        }

        public static SIUnit Multiply(SIDerivedUnit u0, SIBaseUnit u1)
        {
            // The base unit joins the numerator only; the denominator is u0's own, taken as a
            // fresh copy from the Div property.
            SIBaseUnitBase[] nom = _Multiply(((SIDerivedUnitBase)u0.Base).Mul, (SIBaseUnitBase)u1.Base);
            SIBaseUnitBase[] denom = ((SIDerivedUnitBase)u0.Base).Div;

            return (SIUnit)SIDerivedUnits.Create(nom, denom).Create(u0.Value * u1.Value);
        }

        /// <summary>
        /// Division swaps the roles of u1's lists: u1's denominator joins the numerator, and u1's
        /// numerator joins the denominator. Example: u0 with factors A/B and value 6 divided by
        /// base unit B with value 2 gives numerator [A], denominator [B, B] and value 3. A zero
        /// divisor value follows double division and yields an infinity or NaN, not an exception.
        /// </summary>
        public static SIUnit Divide(SIUnit u0, SIUnit u1)
        {
            SIBaseUnitBase[] nom0 = null;
            SIBaseUnitBase[] denom0 = null;
            if (u0.Base is SIBaseUnitBase)
            {
                nom0 = new SIBaseUnitBase[] { (SIBaseUnitBase)u0.Base };
                denom0 = new SIBaseUnitBase[] { };
            }
            else if (u0.Base is SIDerivedUnitBase)
            {
                nom0 = ((SIDerivedUnitBase)u0.Base).Mul;
                denom0 = ((SIDerivedUnitBase)u0.Base).Div;
            }

            SIBaseUnitBase[] nom1 = null;
            SIBaseUnitBase[] denom1 = null;
            if (u1.Base is SIBaseUnitBase)
            {
                nom1 = new SIBaseUnitBase[] { (SIBaseUnitBase)u1.Base };
                denom1 = new SIBaseUnitBase[] { };
            }
            else if (u1.Base is SIDerivedUnitBase)
            {
                nom1 = ((SIDerivedUnitBase)u1.Base).Mul;
                denom1 = ((SIDerivedUnitBase)u1.Base).Div;
            }

            SIBaseUnitBase[] nom = new SIBaseUnitBase[nom0.Length + denom1.Length];
            nom0.CopyTo(nom, 0);
            denom1.CopyTo(nom, nom0.Length);

            SIBaseUnitBase[] denom = new SIBaseUnitBase[denom0.Length + nom1.Length];
            denom0.CopyTo(denom, 0);
            nom1.CopyTo(denom, denom0.Length);

            return (SIUnit)SIDerivedUnits.Create(nom, denom).Create(u0.Value / u1.Value);
        }

        public static SIUnit Divide(SIDerivedUnit u0, SIDerivedUnit u1)
        {
            // Cross-merge: u0's numerator with u1's denominator, and u0's denominator with u1's
            // numerator. Example: A/B divided by A/B gives [A, B] over [A, B] after sorting, and
            // Create cancels every pair, leaving a derived base with no factors.
            SIBaseUnitBase[] nom = _Multiply(((SIDerivedUnitBase)u0.Base).Mul, ((SIDerivedUnitBase)u1.Base).Div);
            SIBaseUnitBase[] denom = _Multiply(((SIDerivedUnitBase)u0.Base).Div, ((SIDerivedUnitBase)u1.Base).Mul);

            return (SIUnit)SIDerivedUnits.Create(nom, denom).Create(u0._value / u1._value);
        }

        public static SIUnit Divide(SIDerivedUnit u0, SIBaseUnit u1)
        {
            SIBaseUnitBase[] nom = ((SIDerivedUnitBase)u0.Base).Mul;
            // The base-unit divisor is added to the denominator; u0's numerator is kept as it is.
            SIBaseUnitBase[] denom = _Multiply(((SIDerivedUnitBase)u0.Base).Div, (SIBaseUnitBase)u1.Base);

            return (SIUnit)SIDerivedUnits.Create(nom, denom).Create(u0.Value / u1.Value);
        }

        public static SIUnit Divide(SIBaseUnit u0, SIDerivedUnit u1)
        {
            // u1's denominator plus the base unit form the numerator, and u1's numerator becomes
            // the denominator. Example: B divided by A/B gives [B, B] over [A].
            SIBaseUnitBase[] nom = _Multiply(((SIDerivedUnitBase)u1.Base).Div, (SIBaseUnitBase)u0.Base);
            SIBaseUnitBase[] denom = ((SIDerivedUnitBase)u1.Base).Mul;

            return (SIUnit)SIDerivedUnits.Create(nom, denom).Create(u0.Value / u1.Value);
        }

        /// <summary>
        /// Appends one factor and sorts. Sorting gives a canonical order, so
        /// SIDerivedUnitBase.Equals, which compares factors position by position, can match the
        /// registered base for the same factors. Array.Sort depends on the default comparison of
        /// SIBaseUnitBase.
        /// </summary>
        private static SIBaseUnitBase[] _Multiply(SIBaseUnitBase[] a, SIBaseUnitBase b)
        {
            SIBaseUnitBase[] result = new SIBaseUnitBase[a.Length + 1];
            a.CopyTo(result, 0);
            result[result.Length - 1] = b;
            Array.Sort(result);

            return result;
        }

        /// <summary>
        /// Concatenates and sorts into the same canonical order; both inputs are left unmodified.
        /// </summary>
        private static SIBaseUnitBase[] _Multiply(SIBaseUnitBase[] a, SIBaseUnitBase[] b)
        {
            SIBaseUnitBase[] result = new SIBaseUnitBase[a.Length + b.Length];
            a.CopyTo(result, 0);
            b.CopyTo(result, a.Length);

            Array.Sort(result);

            return result;
        }

        #endregion

        /// <summary>
        /// Set by the public constructors; the protected ones leave it null for a subclass to
        /// assign.
        /// </summary>
        protected SIDerivedUnitBase _unitBase;

        /// <summary>
        /// Supplies this quantity's own derived base in place of the generic SI unit base that
        /// SIUnit returns.
        /// </summary>
        protected override UnitBase UnitBase
        {
            get
            { return _unitBase; }
        }

        protected SIDerivedUnit() : base() { }
        protected SIDerivedUnit(double value) : base(value) { }
        protected SIDerivedUnit(PrefixTypes st) : base(st) { }
        protected SIDerivedUnit(PrefixTypes st, double value) : base(st, value) { }

        public SIDerivedUnit(SIDerivedUnitBase unitBase) : base()
        {
            _unitBase = unitBase;
        }

        /// <summary>
        /// Copy constructor: base(u) copies the value, and the unit base reference is shared, not
        /// cloned.
        /// </summary>
        public SIDerivedUnit(SIDerivedUnit u) : base(u)
        {
            _unitBase = u._unitBase;
        }

        public SIDerivedUnit(SIDerivedUnitBase unitBase, double value) : base(value)
        {
            _unitBase = unitBase;
        }

        public SIDerivedUnit(SIDerivedUnitBase unitBase, PrefixTypes st) : base(st)
        {
            _unitBase = unitBase;
        }

        public SIDerivedUnit(SIDerivedUnitBase unitBase, PrefixTypes st, double value) : base(st, value)
        {
            _unitBase = unitBase;
        }

        #region clone

        /// <summary>
        /// Hides the inherited Clone with a typed result; the virtual clone decides the concrete
        /// type.
        /// </summary>
        public new SIDerivedUnit Clone()
        {
            return (SIDerivedUnit)clone();
        }

        protected override object clone()
        {
            return new SIDerivedUnit(this);
        }

        #endregion
    }
}
