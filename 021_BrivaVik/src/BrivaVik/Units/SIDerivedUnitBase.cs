/*
 * Describes a derived SI unit as two arrays of base-unit factors, a numerator and a denominator,
 * and builds its symbol and name from them. SIDerivedUnits keeps a registry of these objects. It
 * uses Equals, which compares the factor arrays position by position, to hand back one shared
 * instance per factor combination. Create then turns an instance into an SIDerivedUnit quantity.
 */
using BrivaVik.Ranges;

namespace BrivaVik.Units
{
    public class SIDerivedUnitBase : SIUnitBase
    {
        /// <summary>
        /// Numerator factors, stored as given by the constructor and not copied, so the passed
        /// array must not be changed afterwards.
        /// </summary>
        protected SIBaseUnitBase[] mulBaseUnit;
        protected SIBaseUnitBase[] divBaseUnit;

        protected SIUnitBase[] mulPrefUnit;
        protected SIUnitBase[] divPrefUnit;

        /// <summary>
        /// Leaves both factor arrays null; a subclass using this constructor must assign them
        /// before Mul, Div, Equals or GetHashCode run.
        /// </summary>
        protected SIDerivedUnitBase(char saveId, string quantity, string symbol, string name)
            : base(saveId, quantity, symbol, name)
        {
        }

        /// <summary>
        /// The symbol is built from the factor symbols by _RecSymbol; the quantity is the fixed
        /// text "Derived unit".
        /// </summary>
        public SIDerivedUnitBase(SIBaseUnitBase[] mul, SIBaseUnitBase[] div)
            : base(CHR_ID, "Derived unit", _RecSymbol(mul, div), ArrayTools.ToString(mul) + "/" + ArrayTools.ToString(div))
        {
            mulBaseUnit = mul;
            divBaseUnit = div;
        }

        public SIDerivedUnitBase(char saveId, string quantity, SIBaseUnitBase[] mul, SIBaseUnitBase[] div)
            : base(saveId, quantity, _RecSymbol(mul, div), ArrayTools.ToString(mul) + "/" + ArrayTools.ToString(div))
        {
            mulBaseUnit = mul;
            divBaseUnit = div;
        }

        /// <summary>
        /// Returns a copy, so callers such as SIDerivedUnit.Multiply can merge or sort the result
        /// without altering this unit.
        /// </summary>
        public SIBaseUnitBase[] Mul
        {
            get { return (SIBaseUnitBase[])mulBaseUnit.Clone(); }
        }

        public SIBaseUnitBase[] Div
        {
            get { return (SIBaseUnitBase[])divBaseUnit.Clone(); }
        }

        public override Unit Create()
        {
            return new SIDerivedUnit(this);
        }

        public override Unit Create(double value)
        {
            return new SIDerivedUnit(this, value);
        }


        /// <summary>
        /// Only the factor arrays decide equality; quantity, symbol and name are ignored. A freshly
        /// built base therefore equals a registered named one that has the same factors in the same
        /// order.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (this == obj) return true;

            if (obj is SIDerivedUnitBase)
            {
                SIDerivedUnitBase temp = (SIDerivedUnitBase)obj;
                if (_Equals(this.mulBaseUnit, temp.mulBaseUnit))
                {
                    return _Equals(this.divBaseUnit, temp.divBaseUnit);
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        public override int GetHashCode()
        {
            return mulBaseUnit.GetHashCode() * divBaseUnit.GetHashCode();
        }

        /// <summary>
        /// Unit-base arithmetic here yields the generic SI unit base whatever the argument;
        /// factor-level results come from SIDerivedUnit.Multiply and Divide instead.
        /// </summary>
        protected override UnitBase Multiply(UnitBase ub)
        {
            return StaticUnits.SIUnit;
        }

        protected override UnitBase Divide(UnitBase ub)
        {
            return StaticUnits.SIUnit;
        }

        /// <summary>
        /// Four cases: numerator and denominator symbols joined by "/", the numerator alone, "1/"
        /// in front of the denominator symbols when there is no numerator, and an empty symbol when
        /// both lists are empty.
        /// </summary>
        private static string _RecSymbol(SIBaseUnitBase[] a, SIBaseUnitBase[] b)
        {
            string[] sa = new string[a.Length];
            for (int i = 0; i < a.Length; i++)
            {
                sa[i] = a[i].Symbol;
            }

            string[] sb = new string[b.Length];
            for (int i = 0; i < b.Length; i++)
            {
                sb[i] = b[i].Symbol;
            }

            if (sa.Length != 0 && sb.Length != 0)
            {
                return ArrayTools.ToString(sa, string.Empty, string.Empty, string.Empty) + "/" + ArrayTools.ToString(sb, string.Empty, string.Empty, string.Empty);
            }
            else if (sa.Length != 0)
            {
                return ArrayTools.ToString(sa, string.Empty, string.Empty, string.Empty);
            }
            else
            {
                if (sb.Length != 0)
                {
                    return "1/" + ArrayTools.ToString(sb, string.Empty, string.Empty, string.Empty);
                }
                else
                {
                    return "";
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether references to objects in the specified array are equivalent.
        /// </summary>
        /// <returns>
        /// true if a and b are equivalent; otherwise, false.
        /// </returns>
        /// <param name="a">An array to compare with <paramref name="b"/>.</param><param name="b">An array to compare with <paramref name="a"/>.</param>
        private bool _Equals(SIBaseUnitBase[] a, SIBaseUnitBase[] b)
        {
            // Length is checked first so the loop can index both arrays. Elements are compared
            // with != in order, so the same factors in a different order count as different.
            if (a.Length != b.Length) return false;

            for (int i = 0; i < a.Length; i++)
            {
                if (a[i] != b[i]) return false;
            }
            return true;
        }
    }
}
