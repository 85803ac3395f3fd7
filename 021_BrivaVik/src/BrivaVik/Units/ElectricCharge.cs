/*
 * Charge value with unary minus, sum, difference and a ratio that yields a dimensionless SIUnit;
 * explicit casts convert to and from double.
 */
namespace BrivaVik.Units
{
	public class ElectricCharge : SIDerivedUnit
	{
		public static ElectricCharge operator -(ElectricCharge t)
		{
			return new ElectricCharge(-t.Value);
		}

		public static ElectricCharge operator +(ElectricCharge t0, ElectricCharge t1)
		{
			return new ElectricCharge(t0.Value + t1.Value);
		}

		public static ElectricCharge operator -(ElectricCharge t0, ElectricCharge t1)
		{
			return new ElectricCharge(t0.Value - t1.Value);
		}

		public static SIUnit operator /(ElectricCharge t0, ElectricCharge t1)
		{
			return new SIUnit(t0.Value / t1.Value);
		}

		public static explicit operator double(ElectricCharge u)
		{
			return u.Value;
		}

		public static explicit operator ElectricCharge(double value)
		{
			return new ElectricCharge(value);
		}

		protected override UnitBase UnitBase
		{
			get
			{
				return StaticUnits.ElectricCharge;
			}
		}

		public ElectricCharge()
			: base()
		{
		}

		/// <summary>
		/// Copy constructor handed up to SIDerivedUnit; clone uses it so that Clone returns an
		/// ElectricCharge.
		/// </summary>
		public ElectricCharge(ElectricCharge unit)
			: base(unit)
		{
		}

		public ElectricCharge(double value)
			: base(value)
		{
		}

		public ElectricCharge(SIUnit.PrefixTypes st)
			: base(st)
		{
		}

		/// <summary>
		/// The value parameter is a float, so a double argument has to be narrowed first.
		/// </summary>
		public ElectricCharge(SIUnit.PrefixTypes st, float value)
			: base(st, value)
		{
		}

		public new ElectricCharge Clone()
		{
			return (ElectricCharge)clone();
		}

		protected override object clone()
		{
			return new ElectricCharge(this);
		}
	}
}
