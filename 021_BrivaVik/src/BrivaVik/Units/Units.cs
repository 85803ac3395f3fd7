/*
 * Defines quantity classes and their descriptor classes. Each quantity class wraps a double and
 * names its descriptor through the UnitBase property, which returns a shared instance from
 * StaticUnits. Each descriptor builds new quantity objects through Create, and the Integer and
 * Percentage descriptors also parse and format text. Derived SI descriptors fill mulBaseUnit and
 * divBaseUnit with base units, and mulPrefUnit and divPrefUnit with SIUnitBase entries, in their
 * constructors. Arithmetic and conversion operators always return new objects and leave operands
 * unchanged. Bar and psi conversions run through Pressure, and most sizes, slot indices, factors
 * and texts come from Converters.ArrayCache and Converters.ResourceTable.
 */
using System;


namespace BrivaVik.Units
{
    /// <summary>
    /// Descriptor for Inductance. The constructor passes a cached int, cast to char, and three
    /// resource texts to SIDerivedUnitBase, then fills four arrays. Every array size and slot index
    /// is read from Converters.ArrayCache. Each cached index must stay below the cached size of its
    /// array, or construction throws IndexOutOfRangeException.
    /// </summary>
    [Serializable]
    internal class InductanceBase : SIDerivedUnitBase
    {
        public InductanceBase() : base((char)Converters.ArrayCache.GetInt32(59), Converters.ResourceTable.GetValue(13652), Converters.ResourceTable.GetValue(13647), Converters.ResourceTable.GetValue(13633))
        {
            // Multiplied base units are Mass and Length twice. The repeat is stored as a second
            // entry, and no exponent field is set here.
            SIBaseUnitBase[] mul = new SIBaseUnitBase[Converters.ArrayCache.GetInt32(5)];
            mul[Converters.ArrayCache.GetInt32(1)] = StaticUnits.Mass;
            mul[Converters.ArrayCache.GetInt32(0)] = StaticUnits.Length;
            mul[Converters.ArrayCache.GetInt32(2)] = StaticUnits.Length;
            mulBaseUnit = mul;
            // Divided base units are Time twice and Current twice, again as repeated entries.
            SIBaseUnitBase[] div = new SIBaseUnitBase[Converters.ArrayCache.GetInt32(12)];
            div[Converters.ArrayCache.GetInt32(1)] = StaticUnits.Time;
            div[Converters.ArrayCache.GetInt32(0)] = StaticUnits.Time;
            div[Converters.ArrayCache.GetInt32(2)] = StaticUnits.Current;
            div[Converters.ArrayCache.GetInt32(5)] = StaticUnits.Current;
            divBaseUnit = div;
            // The SIUnitBase arrays can hold derived units. Here they hold MagneticFlux on the
            // multiply side and Current on the divide side, a second make-up beside the base-unit
            // lists.
            SIUnitBase[] mulPref = new SIUnitBase[Converters.ArrayCache.GetInt32(0)];
            mulPref[Converters.ArrayCache.GetInt32(1)] = StaticUnits.MagneticFlux;
            mulPrefUnit = mulPref;
            SIUnitBase[] divPref = new SIUnitBase[Converters.ArrayCache.GetInt32(0)];
            divPref[Converters.ArrayCache.GetInt32(1)] = StaticUnits.Current;
            divPrefUnit = divPref;
        }

        /// <summary>
        /// The parameterless Create leaves the value to the Inductance default constructor.
        /// Create(double) passes the value through unchanged.
        /// </summary>
        public override Unit Create()
        {
            return new Inductance();
        }

        public override Unit Create(double value)
        {
            return new Inductance(value);
        }
    }

    /// <summary>
    /// Whole-number quantity stored as a double. Nothing rounds on store: 2.7 stays 2.7, and only
    /// IntegerBase.ToString treats non-whole values differently.
    /// </summary>
    public class Integer : Unit
    {
        /// <summary>
        /// The explicit cast keeps any fraction, so (Integer)2.7 holds 2.7.
        /// </summary>
        public static explicit operator Integer(double d)
        {
            return new Integer(d);
        }

        public Integer()
        {
        }

        public Integer(double value) : base(value)
        {
        }

        /// <summary>
        /// The copy constructor hands the source to Unit's copy constructor. Clone and clone both
        /// end here.
        /// </summary>
        public Integer(Integer unit) : base(unit)
        {
        }

        /// <summary>
        /// Formatting and parsing go through the shared StaticUnits.Integer descriptor, not a
        /// per-object one.
        /// </summary>
        protected override UnitBase UnitBase
        {
            get
            {
                return StaticUnits.Integer;
            }
        }

        public Integer Clone()
        {
            return new Integer(this);
        }

        /// <summary>
        /// Delegates to IntegerBase.ToString(double). For a value such as 2.5 this returns an empty
        /// string, not a number.
        /// </summary>
        public override string ToString()
        {
            return UnitBase.ToString(_value);
        }

        protected override object clone()
        {
            return Clone();
        }
    }

    /// <summary>
    /// Descriptor for Integer. It supplies Create, Parse and two ToString overloads.
    /// Integer.ToString uses the one-argument overload.
    /// </summary>
    [Serializable]
    public class IntegerBase : UnitBase
    {
        public IntegerBase() : base((char)Converters.ArrayCache.GetInt32(60), Converters.ResourceTable.GetValue(13555), Converters.ResourceTable.GetValue(20660), Converters.ResourceTable.GetValue(13453))
        {
        }

        public override Unit Create(double value)
        {
            return new Integer(value);
        }

        /// <summary>
        /// Parse tries three forms in order: a Symbol suffix, then a Name suffix, then a bare
        /// number. A null str throws at Trim. The suffix branches use double.Parse, so bad text
        /// there throws FormatException. Bad text with no suffix throws ArgumentException.
        /// </summary>
        public override Unit Parse(string str)
        {
            str = str.Trim();
            if (str.EndsWith(Symbol))
            {
                // A string that is only the symbol yields the cached default double, not an error.
                if (str == Symbol)
                {
                    return new Integer(Converters.ArrayCache.GetDouble(2));
                }
                // The number is a substring that starts at a cached index, with a length that
                // drops the suffix. double.Parse uses the current culture's number format.
                return new Integer(double.Parse(str.Substring(Converters.ArrayCache.GetInt32(1), str.Length - Symbol.Length)));
            }
            else
            {
                // Name is checked only when the text does not end with Symbol, so Symbol wins if
                // both could match.
                if (str.EndsWith(Name))
                {
                    if (str == Name)
                    {
                        return new Integer(Converters.ArrayCache.GetDouble(2));
                    }
                    return new Integer(double.Parse(str.Substring(Converters.ArrayCache.GetInt32(1), str.Length - Name.Length)));
                }
                double value;
                // TryParse also uses the current culture. A failure turns into an
                // ArgumentException with a resource message.
                if (double.TryParse(str, out value))
                {
                    return new Integer(value);
                }
                throw new ArgumentException(Converters.ResourceTable.GetValue(13447));
            }
        }

        /// <summary>
        /// Only whole values are formatted, using a cached format string plus Symbol. 3.0 gives
        /// text, 3.5 gives an empty string, and NaN gives an empty string because Math.Round(NaN)
        /// == NaN is false. Infinity equals its own round and is formatted.
        /// </summary>
        public override string ToString(double value)
        {
            if (Math.Round(value) == value)
            {
                return value.ToString(Converters.ResourceTable.GetValue(13443)) + Symbol;
            }
            return "";
        }

        /// <summary>
        /// This overload does no whole-number check. 3.5 with format "0.0" returns "3.5" followed
        /// by Symbol.
        /// </summary>
        public override string ToString(double value, string format)
        {
            return ((double)value).ToString(format) + Symbol;
        }
    }
}

namespace Converters
{
    /// <summary>
    /// SIBaseUnit subclass declared in the Converters namespace. Its descriptor is
    /// StaticUnits.Intensity, and IntensityBase creates it.
    /// </summary>
    internal class Intensity : BrivaVik.Units.SIBaseUnit
    {
        protected override BrivaVik.Units.UnitBase UnitBase
        {
            get
            {
                return BrivaVik.Units.StaticUnits.Intensity;
            }
        }

        public Intensity()
        {
        }

        public Intensity(double value) : base(value)
        {
        }
    }
}

namespace BrivaVik.Units
{
    /// <summary>
    /// Base-unit descriptor. By SIBaseUnitBase's constructor, the arguments are save id, quantity,
    /// symbol and name, with the texts read from the resource table.
    /// </summary>
    [Serializable]
    internal class IntensityBase : SIBaseUnitBase
    {
        public IntensityBase() : base((char)Converters.ArrayCache.GetInt32(61), Converters.ResourceTable.GetValue(13501), Converters.ResourceTable.GetValue(20390), Converters.ResourceTable.GetValue(13490))
        {
        }

        /// <summary>
        /// The type is qualified with Converters because it lives outside this namespace.
        /// </summary>
        public override Unit Create()
        {
            return new Converters.Intensity();
        }

        public override Unit Create(double value)
        {
            return new Converters.Intensity(value);
        }
    }

    /// <summary>
    /// Declares no operators of its own. Products and quotients with other base units come from
    /// SIBaseUnit's operators, which look up the result descriptor through SIDerivedUnits.
    /// </summary>
    public class Length : SIBaseUnit
    {

        public Length()
        {
        }

        public Length(double value) : base(value)
        {
        }

        protected override UnitBase UnitBase
        {
            get
            {
                return StaticUnits.Length;
            }
        }
    }

    /// <summary>
    /// Descriptor for Length. It adds only the two Create factories to the SIBaseUnitBase
    /// constructor arguments.
    /// </summary>
    [Serializable]
    internal class LengthBase : SIBaseUnitBase
    {
        public LengthBase() : base((char)Converters.ArrayCache.GetInt32(62), Converters.ResourceTable.GetValue(13482), Converters.ResourceTable.GetValue(26842), Converters.ResourceTable.GetValue(13407))
        {
        }

        public override Unit Create()
        {
            return new Length();
        }

        public override Unit Create(double value)
        {
            return new Length(value);
        }
    }

    /// <summary>
    /// Every operator builds a new MagneticFlux from the operands' Value. No null check is made, so
    /// a null operand throws NullReferenceException when Value is read.
    /// </summary>
    public class MagneticFlux : SIDerivedUnit
    {
        public static MagneticFlux operator -(MagneticFlux t)
        {
            return new MagneticFlux(-t.Value);
        }

        public static MagneticFlux operator +(MagneticFlux t0, MagneticFlux t1)
        {
            return new MagneticFlux(t0.Value + t1.Value);
        }

        public static MagneticFlux operator -(MagneticFlux t0, MagneticFlux t1)
        {
            return new MagneticFlux(t0.Value - t1.Value);
        }

        /// <summary>
        /// Flux divided by flux has no unit left, so the result is a plain SIUnit. For example, 6 /
        /// 2 gives an SIUnit holding 3.
        /// </summary>
        public static SIUnit operator /(MagneticFlux t0, MagneticFlux t1)
        {
            return new SIUnit(t0.Value / t1.Value);
        }

        /// <summary>
        /// Conversions to and from double are explicit, so a raw number never silently becomes
        /// flux.
        /// </summary>
        public static explicit operator double(MagneticFlux u)
        {
            return u.Value;
        }

        public static explicit operator MagneticFlux(double value)
        {
            return new MagneticFlux(value);
        }

        public MagneticFlux()
        {
        }

        public MagneticFlux(MagneticFlux unit) : base(unit)
        {
        }

        public MagneticFlux(double value) : base(value)
        {
        }

        /// <summary>
        /// The prefix constructors forward the PrefixTypes value to SIDerivedUnit unchanged.
        /// </summary>
        public MagneticFlux(SIUnit.PrefixTypes st) : base(st)
        {
        }

        public MagneticFlux(SIUnit.PrefixTypes st, double value) : base(st, value)
        {
        }

        protected override UnitBase UnitBase
        {
            get
            {
                return StaticUnits.MagneticFlux;
            }
        }

        /// <summary>
        /// Calls the virtual clone() and casts the result. A subclass whose clone() returned
        /// another type would make this cast throw InvalidCastException.
        /// </summary>
        public MagneticFlux Clone()
        {
            return (MagneticFlux)clone();
        }

        protected override object clone()
        {
            return new MagneticFlux(this);
        }
    }

    /// <summary>
    /// Descriptor for MagneticFlux. It uses the same multiplied base units as InductanceBase, but
    /// divides by Time twice and Current only once.
    /// </summary>
    [Serializable]
    internal class MagneticFluxBase : SIDerivedUnitBase
    {
        public MagneticFluxBase() : base((char)Converters.ArrayCache.GetInt32(63), Converters.ResourceTable.GetValue(13397), Converters.ResourceTable.GetValue(20043), Converters.ResourceTable.GetValue(13382))
        {
            SIBaseUnitBase[] mul = new SIBaseUnitBase[Converters.ArrayCache.GetInt32(5)];
            mul[Converters.ArrayCache.GetInt32(1)] = StaticUnits.Mass;
            mul[Converters.ArrayCache.GetInt32(0)] = StaticUnits.Length;
            mul[Converters.ArrayCache.GetInt32(2)] = StaticUnits.Length;
            mulBaseUnit = mul;
            SIBaseUnitBase[] div = new SIBaseUnitBase[Converters.ArrayCache.GetInt32(5)];
            div[Converters.ArrayCache.GetInt32(1)] = StaticUnits.Time;
            div[Converters.ArrayCache.GetInt32(0)] = StaticUnits.Time;
            div[Converters.ArrayCache.GetInt32(2)] = StaticUnits.Current;
            divBaseUnit = div;
            // Expresses flux as Voltage times Time through the SIUnitBase list.
            SIUnitBase[] mulPref = new SIUnitBase[Converters.ArrayCache.GetInt32(2)];
            mulPref[Converters.ArrayCache.GetInt32(1)] = StaticUnits.Voltage;
            mulPref[Converters.ArrayCache.GetInt32(0)] = StaticUnits.Time;
            mulPrefUnit = mulPref;
            // A fresh array with nothing assigned, so every slot of divPrefUnit is null.
            this.divPrefUnit = new SIUnitBase[Converters.ArrayCache.GetInt32(1)];
        }

        public override Unit Create()
        {
            return new MagneticFlux();
        }

        public override Unit Create(double value)
        {
            return new MagneticFlux(value);
        }
    }

    /// <summary>
    /// Base quantity bound to StaticUnits.Mass. It declares no operators of its own.
    /// </summary>
    public class Mass : SIBaseUnit
    {
        public Mass()
        {
        }

        public Mass(double value) : base(value)
        {
        }

        protected override UnitBase UnitBase
        {
            get
            {
                return StaticUnits.Mass;
            }
        }
    }

    /// <summary>
    /// Descriptor for Mass, with arguments in the SIBaseUnitBase order of save id, quantity, symbol
    /// and name.
    /// </summary>
    [Serializable]
    internal class MassBase : SIBaseUnitBase
    {
        public MassBase() : base((char)Converters.ArrayCache.GetInt32(64), Converters.ResourceTable.GetValue(13436), Converters.ResourceTable.GetValue(26588), Converters.ResourceTable.GetValue(13429))
        {
        }

        public override Unit Create()
        {
            return new Mass();
        }

        public override Unit Create(double value)
        {
            return new Mass(value);
        }
    }

    /// <summary>
    /// Stores a raw value in _value. ValueInPercent and the descriptor's text both scale it by the
    /// same cached factor.
    /// </summary>
    public class Percentage : Unit
    {
        /// <summary>
        /// Null unless set by FromFormat or copied by the copy constructor. When it is non-null,
        /// ToString formats with it.
        /// </summary>
        private string format;

        public static explicit operator Percentage(double d)
        {
            return new Percentage(d);
        }

        /// <summary>
        /// Returns a Percentage with the parameterless constructor's value and the given format.
        /// The private field can be set here because this is a member of the same class.
        /// </summary>
        public static Percentage FromFormat(string format)
        {
            return new Percentage
            {
                format = format
            };
        }

        public Percentage()
        {
        }

        public Percentage(double value) : base(value)
        {
        }

        /// <summary>
        /// Copies format as well as the value, so clones format the same way.
        /// </summary>
        public Percentage(Percentage unit) : base(unit)
        {
            format = unit.format;
        }

        protected override UnitBase UnitBase
        {
            get
            {
                return StaticUnits.Percentage;
            }
        }

        /// <summary>
        /// The getter multiplies _value by a cached factor, and the setter divides by that same
        /// factor. Setting and then reading returns the input up to floating-point rounding.
        /// </summary>
        public double ValueInPercent
        {
            get
            {
                return _value * Converters.ArrayCache.GetDouble(26);
            }
            set
            {
                // The stored value is written only when the newly divided value differs from it.
                if (_value != value / Converters.ArrayCache.GetDouble(26))
                {
                    _value = value / Converters.ArrayCache.GetDouble(26);
                }
            }
        }

        public Percentage Clone()
        {
            return new Percentage(this);
        }

        /// <summary>
        /// The format set via FromFormat takes priority. Otherwise the descriptor's default format
        /// is used. Both paths scale before formatting.
        /// </summary>
        public override string ToString()
        {
            if (format != null)
            {
                return UnitBase.ToString(_value, format);
            }
            return UnitBase.ToString(_value);
        }

        protected override object clone()
        {
            return Clone();
        }
    }

    /// <summary>
    /// Descriptor for Percentage. Text is in the displayed scale: parsing divides by the cached
    /// factor and formatting multiplies by it.
    /// </summary>
    [Serializable]
    public class PercentageBase : UnitBase
    {
        public PercentageBase() : base((char)Converters.ArrayCache.GetInt32(65), Converters.ResourceTable.GetValue(13426), Converters.ResourceTable.GetValue(20111), Converters.ResourceTable.GetValue(13334))
        {
        }

        public override Unit Create(double value)
        {
            return new Percentage(value);
        }

        /// <summary>
        /// Same three-step order as IntegerBase.Parse: Symbol suffix, then Name suffix, then a bare
        /// number. Every numeric result is divided by the factor that ToString multiplies by, so
        /// text produced by ToString parses back to about the stored value.
        /// </summary>
        public override Unit Parse(string str)
        {
            str = str.Trim();
            if (str.EndsWith(Symbol))
            {
                if (str == Symbol)
                {
                    // A bare symbol returns the cached default double without dividing, unlike the
                    // numeric branches.
                    return new Percentage(Converters.ArrayCache.GetDouble(2));
                }
                return new Percentage(double.Parse(str.Substring(Converters.ArrayCache.GetInt32(1), str.Length - Symbol.Length)) / Converters.ArrayCache.GetDouble(26));
            }
            else
            {
                if (str.EndsWith(Name))
                {
                    if (str == Name)
                    {
                        return new Percentage(Converters.ArrayCache.GetDouble(2));
                    }
                    return new Percentage(double.Parse(str.Substring(Converters.ArrayCache.GetInt32(1), str.Length - Name.Length)) / Converters.ArrayCache.GetDouble(26));
                }
                double value;
                if (double.TryParse(str, out value))
                {
                    // A number with no suffix is also divided, so bare numbers are read in the
                    // displayed scale too.
                    return new Percentage(value / Converters.ArrayCache.GetDouble(26));
                }
                throw new ArgumentException(Converters.ResourceTable.GetValue(13326));
            }
        }

        /// <summary>
        /// Scales by the cached factor, then applies a cached format and appends Symbol.
        /// </summary>
        public override string ToString(double value)
        {
            return ((double)(value * Converters.ArrayCache.GetDouble(26))).ToString(Converters.ResourceTable.GetValue(13359)) + Symbol;
        }

        public override string ToString(double value, string format)
        {
            return ((double)(value * Converters.ArrayCache.GetDouble(26))).ToString(format) + Symbol;
        }
    }

    /// <summary>
    /// Arithmetic returns new Power objects. The two division operators split power by one factor
    /// to give the other: Power 12 / Voltage 3 gives Current 4, and Power 12 / Current 4 gives
    /// Voltage 3. A zero divisor follows double rules, giving infinity or NaN with no exception.
    /// </summary>
    public class Power : SIDerivedUnit
    {
        public static Power operator -(Power u)
        {
            return new Power(-u.Value);
        }

        public static Power operator +(Power u0, Power u1)
        {
            return new Power(u0.Value + u1.Value);
        }

        public static Power operator -(Power u0, Power u1)
        {
            return new Power(u0.Value - u1.Value);
        }

        public static Current operator /(Power u0, Voltage u1)
        {
            return new Current(u0.Value / u1.Value);
        }

        public static Voltage operator /(Power u0, Current u1)
        {
            return new Voltage(u0.Value / u1.Value);
        }

        public static explicit operator double(Power u)
        {
            return u.Value;
        }

        public static explicit operator Power(double value)
        {
            return new Power(value);
        }

        public Power()
        {
        }

        public Power(double value) : base(value)
        {
        }

        public Power(SIUnit.PrefixTypes st) : base(st)
        {
        }

        /// <summary>
        /// The value parameter is float, so a double argument needs an explicit cast to bind here.
        /// </summary>
        public Power(SIUnit.PrefixTypes st, float value) : base(st, value)
        {
        }

        protected override UnitBase UnitBase
        {
            get
            {
                return StaticUnits.Power;
            }
        }
    }

    /// <summary>
    /// Descriptor for Power. It multiplies Length twice and Mass, and divides by Time three times.
    /// </summary>
    [Serializable]
    internal class PowerBase : SIDerivedUnitBase
    {
        public PowerBase() : base((char)Converters.ArrayCache.GetInt32(66), Converters.ResourceTable.GetValue(13353), Converters.ResourceTable.GetValue(13274), Converters.ResourceTable.GetValue(13268))
        {
            SIBaseUnitBase[] mul = new SIBaseUnitBase[Converters.ArrayCache.GetInt32(5)];
            mul[Converters.ArrayCache.GetInt32(1)] = StaticUnits.Length;
            mul[Converters.ArrayCache.GetInt32(0)] = StaticUnits.Length;
            mul[Converters.ArrayCache.GetInt32(2)] = StaticUnits.Mass;
            mulBaseUnit = mul;
            SIBaseUnitBase[] div = new SIBaseUnitBase[Converters.ArrayCache.GetInt32(5)];
            div[Converters.ArrayCache.GetInt32(1)] = StaticUnits.Time;
            div[Converters.ArrayCache.GetInt32(0)] = StaticUnits.Time;
            div[Converters.ArrayCache.GetInt32(2)] = StaticUnits.Time;
            divBaseUnit = div;
            // The prefixed-unit fields take the same instances, so they stay shared.
            mulPrefUnit = mulBaseUnit;
            divPrefUnit = divBaseUnit;
        }

        public override Unit Create()
        {
            return new Power();
        }

        public override Unit Create(double value)
        {
            return new Power(value);
        }
    }

    /// <summary>
    /// Binary + and - throw ArgumentNullException when either operand is null. Unary minus has no
    /// check and fails on reading Value instead.
    /// </summary>
    public class Pressure : SIDerivedUnit
    {
        public static Pressure operator -(Pressure v)
        {
            return new Pressure(-v.Value);
        }

        public static Pressure operator +(Pressure v0, Pressure v1)
        {
            if (v0 == null || v1 == null)
            {
                throw new ArgumentNullException();
            }
            return new Pressure(v0.Value + v1.Value);
        }

        public static Pressure operator -(Pressure v0, Pressure v1)
        {
            if (v0 == null || v1 == null)
            {
                throw new ArgumentNullException();
            }
            return new Pressure(v0.Value - v1.Value);
        }

        public Pressure()
        {
        }

        public Pressure(double value) : base(value)
        {
        }

        public Pressure(SIUnit.PrefixTypes st) : base(st)
        {
        }

        public Pressure(SIUnit.PrefixTypes st, float value) : base(st, value)
        {
        }

        protected override UnitBase UnitBase
        {
            get
            {
                return StaticUnits.Pressure;
            }
        }
    }

    /// <summary>
    /// Descriptor for Pressure. It multiplies only Mass, divides by Length and by Time twice, and
    /// shares the same arrays for the SIUnitBase fields as PowerBase does.
    /// </summary>
    [Serializable]
    public class PressureBase : SIDerivedUnitBase
    {
        public PressureBase() : base((char)Converters.ArrayCache.GetInt32(67), Converters.ResourceTable.GetValue(13252), Converters.ResourceTable.GetValue(20005), Converters.ResourceTable.GetValue(13296))
        {
            SIBaseUnitBase[] mul = new SIBaseUnitBase[Converters.ArrayCache.GetInt32(0)];
            mul[Converters.ArrayCache.GetInt32(1)] = StaticUnits.Mass;
            mulBaseUnit = mul;
            SIBaseUnitBase[] div = new SIBaseUnitBase[Converters.ArrayCache.GetInt32(5)];
            div[Converters.ArrayCache.GetInt32(1)] = StaticUnits.Length;
            div[Converters.ArrayCache.GetInt32(0)] = StaticUnits.Time;
            div[Converters.ArrayCache.GetInt32(2)] = StaticUnits.Time;
            divBaseUnit = div;
            mulPrefUnit = mulBaseUnit;
            divPrefUnit = divBaseUnit;
        }

        public override Unit Create()
        {
            return new Pressure();
        }

        public override Unit Create(double value)
        {
            return new Pressure(value);
        }
    }

    /// <summary>
    /// Non-SI pressure quantity that converts to and from Pressure by multiplying by cached
    /// factors. A round trip returns the start value only if those two factors are reciprocals.
    /// </summary>
    public class PressureBar : Unit
    {
        private const double PascalToBar = 1E-05;
        private const double BarToPascal = 100000.0;

        /// <summary>
        /// Multiplies the Pressure value by one cached factor. The reverse conversion below
        /// multiplies by a different cached entry.
        /// </summary>
        public static explicit operator PressureBar(Pressure u)
        {
            return new PressureBar(u.Value * Converters.ArrayCache.GetDouble(28));
        }

        public static explicit operator Pressure(PressureBar u)
        {
            return new Pressure(u.Value * Converters.ArrayCache.GetDouble(29));
        }

        public static PressureBar operator -(PressureBar v)
        {
            return new PressureBar(-v.Value);
        }

        /// <summary>
        /// Binary operators reject null operands with ArgumentNullException and never mix units,
        /// because both operands are already PressureBar.
        /// </summary>
        public static PressureBar operator +(PressureBar v0, PressureBar v1)
        {
            if (v0 == null || v1 == null)
            {
                throw new ArgumentNullException();
            }
            return new PressureBar(v0.Value + v1.Value);
        }

        public static PressureBar operator -(PressureBar v0, PressureBar v1)
        {
            if (v0 == null || v1 == null)
            {
                throw new ArgumentNullException();
            }
            return new PressureBar(v0.Value - v1.Value);
        }

        public PressureBar()
        {
        }

        public PressureBar(double value) : base(value)
        {
        }

        protected override UnitBase UnitBase
        {
            get
            {
                return StaticUnits.PressureBar;
            }
        }
    }

    /// <summary>
    /// The constructor is internal, so only this assembly can create the descriptor, for example
    /// for StaticUnits.
    /// </summary>
    [Serializable]
    public class PressureBarBase : UnitBase
    {
        internal PressureBarBase() : base((char)Converters.ArrayCache.GetInt32(68), Converters.ResourceTable.GetValue(13191), Converters.ResourceTable.GetValue(26618), Converters.ResourceTable.GetValue(13240))
        {
        }

        public override Unit Create()
        {
            return new PressureBar();
        }

        public override Unit Create(double value)
        {
            return new PressureBar(value);
        }

        /// <summary>
        /// Fixes the format to a cached string by calling the inherited two-argument ToString.
        /// </summary>
        public override string ToString(double value)
        {
            return ToString(value, Converters.ResourceTable.GetValue(13236));
        }
    }

    /// <summary>
    /// Non-SI pressure quantity. Like PressureBar, it converts to and from Pressure through cached
    /// factors.
    /// </summary>
    public class PressurePsi : Unit
    {
        private const double PascalToPsi = 0.000145037738;
        private const double PsiToPascal = 6894.757280343;

        public static explicit operator PressurePsi(Pressure u)
        {
            return new PressurePsi(u.Value * Converters.ArrayCache.GetDouble(30));
        }

        public static explicit operator Pressure(PressurePsi u)
        {
            return new Pressure(u.Value * Converters.ArrayCache.GetDouble(31));
        }

        /// <summary>
        /// Bar to psi takes two steps: PressureBar to Pressure with one factor, then Pressure to
        /// PressurePsi with another. Each step allocates and rounds. The reverse conversion below
        /// mirrors this path.
        /// </summary>
        public static explicit operator PressurePsi(PressureBar u)
        {
            return (PressurePsi)(Pressure)u;
        }

        public static explicit operator PressureBar(PressurePsi u)
        {
            return (PressureBar)(Pressure)u;
        }

        public static PressurePsi operator -(PressurePsi v)
        {
            return new PressurePsi(-v.Value);
        }

        public static PressurePsi operator +(PressurePsi v0, PressurePsi v1)
        {
            if (v0 == null || v1 == null)
            {
                throw new ArgumentNullException();
            }
            return new PressurePsi(v0.Value + v1.Value);
        }

        public static PressurePsi operator -(PressurePsi v0, PressurePsi v1)
        {
            if (v0 == null || v1 == null)
            {
                throw new ArgumentNullException();
            }
            return new PressurePsi(v0.Value - v1.Value);
        }

        public PressurePsi()
        {
        }

        public PressurePsi(double value) : base(value)
        {
        }

        protected override UnitBase UnitBase
        {
            get
            {
                return StaticUnits.PressurePsi;
            }
        }
    }

    /// <summary>
    /// Descriptor for PressurePsi. It has an internal constructor and a cached default format.
    /// </summary>
    [Serializable]
    public class PressurePsiBase : UnitBase
    {
        internal PressurePsiBase() : base((char)Converters.ArrayCache.GetInt32(69), Converters.ResourceTable.GetValue(13227), Converters.ResourceTable.GetValue(13148), Converters.ResourceTable.GetValue(13144))
        {
        }

        public override Unit Create()
        {
            return new PressurePsi();
        }

        public override Unit Create(double value)
        {
            return new PressurePsi(value);
        }

        public override string ToString(double value)
        {
            return ToString(value, Converters.ResourceTable.GetValue(13177));
        }
    }

    /// <summary>
    /// Arithmetic returns new Resistance objects. ~ and the explicit Conductance conversion both
    /// divide a cached double by the value. A zero resistance gives infinity or NaN rather than an
    /// exception.
    /// </summary>
    public class Resistance : SIDerivedUnit
    {
        public static Resistance operator -(Resistance t)
        {
            return new Resistance(-t.Value);
        }

        public static Conductance operator ~(Resistance t)
        {
            return new Conductance(Converters.ArrayCache.GetDouble(2) / t.Value);
        }

        public static Resistance operator +(Resistance t0, Resistance t1)
        {
            return new Resistance(t0.Value + t1.Value);
        }

        public static Resistance operator -(Resistance t0, Resistance t1)
        {
            return new Resistance(t0.Value - t1.Value);
        }

        /// <summary>
        /// Resistance over resistance has no unit left, so it returns a plain SIUnit ratio.
        /// </summary>
        public static SIUnit operator /(Resistance t0, Resistance t1)
        {
            return new SIUnit(t0.Value / t1.Value);
        }

        public static explicit operator double(Resistance u)
        {
            return u.Value;
        }

        public static explicit operator Resistance(double value)
        {
            return new Resistance(value);
        }

        public static explicit operator Conductance(Resistance u)
        {
            return new Conductance(Converters.ArrayCache.GetDouble(2) / u.Value);
        }

        public Resistance()
        {
        }

        public Resistance(Resistance unit) : base(unit)
        {
        }

        public Resistance(double value) : base(value)
        {
        }

        public Resistance(SIUnit.PrefixTypes st) : base(st)
        {
        }

        public Resistance(SIUnit.PrefixTypes st, float value) : base(st, value)
        {
        }

        protected override UnitBase UnitBase
        {
            get
            {
                return StaticUnits.Resistance;
            }
        }

        /// <summary>
        /// Same Clone pattern as MagneticFlux: the virtual clone() result is cast back.
        /// </summary>
        public Resistance Clone()
        {
            return (Resistance)clone();
        }

        protected override object clone()
        {
            return new Resistance(this);
        }
    }

    /// <summary>
    /// Descriptor for Resistance. It multiplies Length twice and Mass, divides by Time three times
    /// and Current twice, and shares the same arrays for the SIUnitBase fields.
    /// </summary>
    [Serializable]
    internal class ResistanceBase : SIDerivedUnitBase
    {
        public ResistanceBase() : base((char)Converters.ArrayCache.GetInt32(70), Converters.ResourceTable.GetValue(13115), Converters.ResourceTable.GetValue(13102), Converters.ResourceTable.GetValue(13098))
        {
            SIBaseUnitBase[] mul = new SIBaseUnitBase[Converters.ArrayCache.GetInt32(5)];
            mul[Converters.ArrayCache.GetInt32(1)] = StaticUnits.Length;
            mul[Converters.ArrayCache.GetInt32(0)] = StaticUnits.Length;
            mul[Converters.ArrayCache.GetInt32(2)] = StaticUnits.Mass;
            mulBaseUnit = mul;
            SIBaseUnitBase[] div = new SIBaseUnitBase[Converters.ArrayCache.GetInt32(3)];
            div[Converters.ArrayCache.GetInt32(1)] = StaticUnits.Time;
            div[Converters.ArrayCache.GetInt32(0)] = StaticUnits.Time;
            div[Converters.ArrayCache.GetInt32(2)] = StaticUnits.Time;
            div[Converters.ArrayCache.GetInt32(5)] = StaticUnits.Current;
            div[Converters.ArrayCache.GetInt32(12)] = StaticUnits.Current;
            divBaseUnit = div;
            mulPrefUnit = mulBaseUnit;
            divPrefUnit = divBaseUnit;
        }

        public override Unit Create()
        {
            return new Resistance();
        }

        public override Unit Create(double value)
        {
            return new Resistance(value);
        }
    }

    /// <summary>
    /// Base-unit quantities combine into derived units. The operators build descriptor lists from
    /// the operands' Base and let SIDerivedUnits choose the result type.
    /// </summary>
    public abstract class SIBaseUnit : SIUnit
    {
        /// <summary>
        /// Both operands' bases go into the multiply list, and the divide list stays unfilled. For
        /// Length 2 * Length 3, the lists are [Length, Length] and [], and the product 6 goes to
        /// the chosen descriptor's Create.
        /// </summary>
        public static SIUnit operator *(SIBaseUnit u0, SIBaseUnit u1)
        {
            SIBaseUnitBase[] muls = new SIBaseUnitBase[Converters.ArrayCache.GetInt32(2)];
            muls[Converters.ArrayCache.GetInt32(1)] = (SIBaseUnitBase)u0.Base;
            muls[Converters.ArrayCache.GetInt32(0)] = (SIBaseUnitBase)u1.Base;
            SIBaseUnitBase[] divs = new SIBaseUnitBase[Converters.ArrayCache.GetInt32(1)];
            // Casting Base to SIBaseUnitBase, or the created object to SIUnit, throws
            // InvalidCastException if the object is another type.
            return (SIUnit)SIDerivedUnits.Create(muls, divs).Create(u0.Value * u1.Value);
        }

        /// <summary>
        /// One multiplied base and one divided base. Length 6 / Time 2 asks for the
        /// Length-over-Time descriptor and creates it with 3. A zero divisor gives infinity or NaN,
        /// as with any double division.
        /// </summary>
        public static SIUnit operator /(SIBaseUnit u0, SIBaseUnit u1)
        {
            SIBaseUnitBase[] muls = new SIBaseUnitBase[Converters.ArrayCache.GetInt32(0)];
            muls[Converters.ArrayCache.GetInt32(1)] = (SIBaseUnitBase)u0.Base;
            SIBaseUnitBase[] divs = new SIBaseUnitBase[Converters.ArrayCache.GetInt32(0)];
            divs[Converters.ArrayCache.GetInt32(1)] = (SIBaseUnitBase)u1.Base;
            return (SIUnit)SIDerivedUnits.Create(muls, divs).Create(u0.Value / u1.Value);
        }

        public SIBaseUnit()
        {
        }

        public SIBaseUnit(SIBaseUnit u) : base(u)
        {
        }

        public SIBaseUnit(double value) : base(value)
        {
        }

        public SIBaseUnit(SIUnit.PrefixTypes st) : base(st)
        {
        }

        public SIBaseUnit(SIUnit.PrefixTypes st, double value) : base(st, value)
        {
        }
    }

    /// <summary>
    /// Base-unit descriptor that can be ordered by its Quantity text, for example when sorted
    /// through IComparable.
    /// </summary>
    public abstract class SIBaseUnitBase : SIUnitBase, IComparable
    {
        public SIBaseUnitBase(char saveID, string quantity, string symbol, string name) : base(saveID, quantity, symbol, name)
        {
        }

        public SIBaseUnitBase(char saveID, string quantity, string symbol, string name, string nameSingular) : base(saveID, quantity, symbol, name, nameSingular)
        {
        }

        /// <summary>
        /// This is an explicit interface implementation, so it is reachable only through
        /// IComparable. A null or non-SIBaseUnitBase argument throws ArgumentException, with the
        /// resource text plus this type's name. String CompareTo uses culture-sensitive ordering.
        /// </summary>
        int IComparable.CompareTo(object obj)
        {
            if (obj is SIBaseUnitBase)
            {
                SIBaseUnitBase sibaseUnitBase = (SIBaseUnitBase)obj;
                return Quantity.CompareTo(sibaseUnitBase.Quantity);
            }
            throw new ArgumentException(Converters.ResourceTable.GetValue(13022) + GetType().Name);
        }

        /// <summary>
        /// Both Multiply and Divide ignore their argument and return the generic StaticUnits.SIUnit
        /// descriptor.
        /// </summary>
        protected override UnitBase Multiply(UnitBase ub)
        {
            return StaticUnits.SIUnit;
        }

        protected override UnitBase Divide(UnitBase ub)
        {
            return StaticUnits.SIUnit;
        }
    }
}
