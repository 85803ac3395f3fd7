/*
 * Conductance value with sign, sum, difference and ratio operators; the ~ operator and the
 * explicit cast both turn it into a Resistance by taking the reciprocal.
 */
namespace BrivaVik.Units
{
	public class Conductance : SIDerivedUnit
	{
		public static Conductance operator -(Conductance c)
		{
			return new Conductance(-c.Value);
		}

		/// <summary>
		/// 1.0f / Value is double division, so a conductance of zero yields an infinite resistance
		/// rather than an exception.
		/// </summary>
		public static Resistance operator ~(Conductance c)
		{
			return new Resistance(1.0f / c.Value);
		}

		public static Conductance operator +(Conductance c0, Conductance c1)
		{
			return new Conductance(c0.Value + c1.Value);
		}

		public static Conductance operator -(Conductance c0, Conductance c1)
		{
			return new Conductance(c0.Value - c1.Value);
		}

		/// <summary>
		/// Dividing two conductances gives a dimensionless SIUnit, while dividing by an SIUnit
		/// keeps the Conductance type.
		/// </summary>
		public static SIUnit operator /(Conductance c0, Conductance c1)
		{
			return new SIUnit(c0.Value / c1.Value);
		}

		public static Conductance operator /(Conductance r, SIUnit u)
		{
			return new Conductance(r.Value / u.Value);
		}

		public static explicit operator double(Conductance u)
		{
			return u.Value;
		}

		public static explicit operator Conductance(double value)
		{
			return new Conductance(value);
		}

		public static explicit operator Resistance(Conductance u)
		{
			return new Resistance(1.0f / u.Value);
		}

		protected override UnitBase UnitBase
		{
			get
			{
				return StaticUnits.Conductance;
			}
		}

		public Conductance()
			: base()
		{
		}

		public Conductance(double value)
			: base(value)
		{
		}

		public Conductance(SIUnit.PrefixTypes st)
			: base(st)
		{
		}

		public Conductance(SIUnit.PrefixTypes st, float value)
			: base(st, value)
		{
		}
	}
}
