/*
 * Volume quantity bound to StaticUnits.Volume. It offers same-type arithmetic and explicit
 * conversions to and from double.
 */
namespace BrivaVik.Units
{
	public class Volume : SIDerivedUnit
	{
		protected override UnitBase UnitBase => StaticUnits.Volume;

		public Volume()
		{
		}

		public Volume(Volume unit)
			: base(unit)
		{
		}

		public Volume(double value)
			: base(value)
		{
		}

		public Volume(SIUnit.PrefixTypes st)
			: base(st)
		{
		}

		public Volume(SIUnit.PrefixTypes st, double value)
			: base(st, value)
		{
		}

		public static Volume operator -(Volume t)
		{
			return new Volume(-t.Value);
		}

		public static Volume operator +(Volume t0, Volume t1)
		{
			return new Volume(t0.Value + t1.Value);
		}

		public static Volume operator -(Volume t0, Volume t1)
		{
			return new Volume(t0.Value - t1.Value);
		}

		/// <summary>
		/// A ratio of two volumes is dimensionless and comes back as an SIUnit.
		/// </summary>
		public static SIUnit operator /(Volume t0, Volume t1)
		{
			return new SIUnit(t0.Value / t1.Value);
		}

		/// <summary>
		/// Value is read directly, so a null Volume throws NullReferenceException here.
		/// </summary>
		public static explicit operator double(Volume u)
		{
			return u.Value;
		}

		public static explicit operator Volume(double value)
		{
			return new Volume(value);
		}

		public Volume Clone()
		{
			return (Volume)clone();
		}

		protected override object clone()
		{
			return new Volume(this);
		}
	}
}
