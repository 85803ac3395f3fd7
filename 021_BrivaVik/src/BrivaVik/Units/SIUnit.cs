/*
 * Holds a numeric value in SI units together with a prefix style, and serves as the base for
 * base-unit and derived-unit quantities. Its * and / operators check the runtime types of both
 * operands. They route the call to SIBaseUnit's operators or to SIDerivedUnit.Multiply and Divide.
 * A plain SIUnit, such as one made from a double by the explicit conversion, or a null operand
 * makes them throw ArgumentException. Prefix selection takes the base-10 logarithm of the
 * magnitude and searches SIPrefix.Prefixes for the interval containing it.
 */
using System;

using BrivaVik.Ranges;

namespace BrivaVik.Units
{
    public class SIUnit : Unit
    {
        #region Properties

        /// <summary>
        /// Gets the prefix of the object.
        /// </summary>
        public virtual SIPrefix Prefix
        {
            // Zero is handled first because Log10(0) is negative infinity, which no interval
            // contains. Example: 1500 gives a log10 of about 3.18, inside kilo's [3, 6), and
            // 0.0047 gives about -2.33, inside milli's. A magnitude whose exponent lies outside
            // [-24, 27), such as 1e30, matches no prefix and yields null.
            get
            {
                if (_value == 0.0f)
                {
                    return SIPrefix.NoPrefix;
                }
                else
                {
                    float f = (float)Math.Log10(Math.Abs(_value));

                    SIPrefix[] prefixes = SIPrefix.Prefixes;
                    for (int i = 0; i < prefixes.Length; i++)
                    {
                        SIPrefix temp = prefixes[i];
                        if (temp.LogInterval.Includes(f))
                        {
                            return temp;
                        }
                    }
                    return null;
                }
            }
        }

        /// <summary>
        /// Plain SIUnit values use the generic StaticUnits.SIUnit base; subclasses override this
        /// with their own base.
        /// </summary>
        protected override UnitBase UnitBase
        {
            get
            { return StaticUnits.SIUnit; }
        }

        #endregion

        #region Static

        /// <summary>
        /// Null operands fail every is test and reach an ArgumentException branch. Base times
        /// derived is passed on as derived times base, since the product does not depend on order.
        /// </summary>
        public static SIUnit operator *(SIUnit u0, SIUnit u1)
        {
            if (u0 is SIBaseUnit)
            {
                if (u1 is SIBaseUnit)
                {
                    return (SIBaseUnit)u0 * (SIBaseUnit)u1;
                }
                else if (u1 is SIDerivedUnit)
                {
                    return SIDerivedUnit.Multiply((SIDerivedUnit)u1, (SIBaseUnit)u0);
                }
                else
                {
                    throw new ArgumentException("The argument is not of a proper type");
                }
            }
            else if (u0 is SIDerivedUnit)
            {
                if (u1 is SIBaseUnit)
                {
                    return SIDerivedUnit.Multiply((SIDerivedUnit)u0, (SIBaseUnit)u1);
                }
                else if (u1 is SIDerivedUnit)
                {
                    return SIDerivedUnit.Multiply((SIDerivedUnit)u0, (SIDerivedUnit)u1);
                }
                else
                {
                    throw new ArgumentException("The argument is not of a proper type");
                }
            }
            else
            {
                throw new ArgumentException("The argument is not of a proper type");
            }
        }

        /// <summary>
        /// Division cannot swap its operands, so base divided by derived has its own Divide
        /// overload.
        /// </summary>
        public static SIUnit operator /(SIUnit u0, SIUnit u1)
        {
            if (u0 is SIBaseUnit)
            {
                if (u1 is SIBaseUnit)
                {
                    return (SIBaseUnit)u0 / (SIBaseUnit)u1;
                }
                else if (u1 is SIDerivedUnit)
                {
                    return SIDerivedUnit.Divide((SIBaseUnit)u0, (SIDerivedUnit)u1);
                }
                else
                {
                    throw new ArgumentException("The argument is not of a proper type");
                }
            }
            else if (u0 is SIDerivedUnit)
            {
                if (u1 is SIBaseUnit)
                {
                    return SIDerivedUnit.Divide((SIDerivedUnit)u0, (SIBaseUnit)u1);
                }
                else if (u1 is SIDerivedUnit)
                {
                    return SIDerivedUnit.Divide((SIDerivedUnit)u0, (SIDerivedUnit)u1);
                }
                else
                {
                    throw new ArgumentException("The argument is not of a proper type");
                }
            }
            else
            {
                throw new ArgumentException("The argument is not of a proper type");
            }
        }

        /// <summary>
        /// Produces a plain SIUnit, which the * and / operators above reject.
        /// </summary>
        public static explicit operator SIUnit(double d)
        {
            return new SIUnit(d);
        }

        /// <summary>
        /// Same search as the Prefix property but for any value, returning null outside the covered
        /// exponents.
        /// </summary>
        public static SIPrefix GetPrefix(double value)
        {
            if (value == 0.0f)
            {
                return SIPrefix.NoPrefix;
            }
            else
            {
                float f = (float)Math.Log10(Math.Abs(value));
                SIPrefix[] prefixes = SIPrefix.Prefixes;
                for (int i = 0; i < prefixes.Length; i++)
                {
                    SIPrefix temp = prefixes[i];
                    if (temp.LogInterval.Includes(f))
                    {
                        return temp;
                    }
                }
                return null;
            }
        }

        #endregion

        #region Members

        public enum PrefixTypes
        {
            Short = 0,
            Long = 1
        }

        #endregion

        #region Data

        /// <summary>
        /// Read once per instance at construction, so changing it affects only units created
        /// afterwards.
        /// </summary>
        public static PrefixTypes DefaultSuffixType = PrefixTypes.Short;

        protected PrefixTypes _prefixType = DefaultSuffixType;

        #endregion

        #region Constructor

        public SIUnit() : base() { }
        /// <summary>
        /// Copies only the value; the prefix style starts from the current DefaultSuffixType rather
        /// than from u's setting.
        /// </summary>
        public SIUnit(SIUnit u) : base()
        {
            this._value = u._value;
        }

        public SIUnit(double value)
        {
            this._value = value;
        }

        public SIUnit(PrefixTypes st)
        {
            this._prefixType = st;
        }

        public SIUnit(PrefixTypes st, double f)
        {
            this._prefixType = st;
            this._value = f;
        }

        #endregion

        #region clone

        /// <summary>
        /// Hides the inherited Clone with a typed result; the virtual clone decides the concrete
        /// type, so cloning an SIDerivedUnit returns an SIDerivedUnit.
        /// </summary>
        public new SIUnit Clone()
        {
            return (SIUnit)clone();
        }

        #endregion

        #region To String

        /// <summary>
        /// Always formats with the short prefix form, whatever _prefixType holds; the formatting
        /// itself is done by the unit base, cast to SIUnitBase.
        /// </summary>
        public string ToString(string format, SIPrefix prefix)
        {
            return ((SIUnitBase)this.UnitBase).ToString(_value, format, prefix, PrefixTypes.Short);
        }

        public string ToString(string format, SIPrefix prefix, PrefixTypes prefixType)
        {
            return ((SIUnitBase)this.UnitBase).ToString(_value, format, prefix, prefixType);
        }

        #endregion

        protected override object clone()
        {
            return new SIUnit(this);
        }
    }
}
