/*
 * Inductance value with unary minus, sum, difference and ratio operators, explicit double casts,
 * and a typed Clone built on the copy constructor.
 */
namespace BrivaVik.Units
{
	public class Inductance : SIDerivedUnit
	{
		public static Inductance operator -(Inductance t)
		{
			return new Inductance(-t.Value);
		}

		public static Inductance operator +(Inductance t0, Inductance t1)
		{
			return new Inductance(t0.Value + t1.Value);
		}

		public static Inductance operator -(Inductance t0, Inductance t1)
		{
			return new Inductance(t0.Value - t1.Value);
		}

		/// <summary>
		/// Dividing two inductances cancels the unit and gives a dimensionless SIUnit, such as 2
		/// for 4 over 2.
		/// </summary>
		public static SIUnit operator /(Inductance t0, Inductance t1)
		{
			return new SIUnit(t0.Value / t1.Value);
		}

		public static explicit operator double(Inductance u)
		{
			return u.Value;
		}

		public static explicit operator Inductance(double value)
		{
			return new Inductance(value);
		}

		protected override UnitBase UnitBase
		{
			get
			{
				return StaticUnits.Inductance;
			}
		}

		public Inductance()
			: base()
		{
		}

		public Inductance(Inductance unit)
			: base(unit)
		{
		}

		public Inductance(double value)
			: base(value)
		{
		}

		public Inductance(SIUnit.PrefixTypes st)
			: base(st)
		{
		}

		/// <summary>
		/// Unlike Conductance, Current and ElectricCharge, this prefix-type constructor takes a
		/// double value, not a float.
		/// </summary>
		public Inductance(SIUnit.PrefixTypes st, double value)
			: base(st, value)
		{
		}

		public new Inductance Clone()
		{
			return (Inductance)clone();
		}

		protected override object clone()
		{
			return new Inductance(this);
		}
	}
}
