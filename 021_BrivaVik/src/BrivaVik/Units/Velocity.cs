/*
 * Velocity quantity bound to the shared StaticUnits.Velocity definition. Its operators build new
 * objects from Value, so velocity times time gives a Length and velocity over length gives a
 * Frequency.
 */
using System.Xml.Serialization;

namespace BrivaVik.Units
{
	public class Velocity : SIDerivedUnit
	{
		protected override UnitBase UnitBase => StaticUnits.Velocity;

		public Velocity()
		{
		}

		public Velocity(Velocity unit)
			: base(unit)
		{
		}

		public Velocity(double value)
			: base(value)
		{
		}

		public Velocity(SIUnit.PrefixTypes st)
			: base(st)
		{
		}

		public Velocity(SIUnit.PrefixTypes st, double value)
			: base(st, value)
		{
		}

		public static Velocity operator -(Velocity u)
		{
			return new Velocity(-u.Value);
		}

		public static Velocity operator +(Velocity u0, Velocity u1)
		{
			return new Velocity(u0.Value + u1.Value);
		}

		public static Velocity operator -(Velocity u0, Velocity u1)
		{
			return new Velocity(u0.Value - u1.Value);
		}

		/// <summary>
		/// A ratio of two velocities has no dimension, so the result is a plain SIUnit.
		/// </summary>
		public static SIUnit operator /(Velocity u0, Velocity u1)
		{
			return new SIUnit(u0.Value / u1.Value);
		}

		public static Length operator *(Velocity u0, Time u1)
		{
			return new Length(u0.Value * u1.Value);
		}

		public static Frequency operator /(Velocity u0, Length u1)
		{
			return new Frequency(u0.Value / u1.Value);
		}

		public Velocity Clone()
		{
			return (Velocity)clone();
		}

		/// <summary>
		/// Backs Clone by passing the source to the base copy constructor.
		/// </summary>
		protected override object clone()
		{
			return new Velocity(this);
		}
	}
}
