/*
 * Voltage quantity backed by the shared StaticUnits.Voltage definition. Arithmetic works on Value
 * and returns new objects: voltage times current gives Power, and voltage over current gives
 * Resistance.
 */
using System;
using System.Xml.Serialization;

namespace BrivaVik.Units
{
	public class Voltage : SIDerivedUnit
	{
		protected override UnitBase UnitBase => StaticUnits.Voltage;

		public Voltage()
		{
		}

		/// <summary>
		/// Builds the copy from the source's Value alone; Clone reaches it through clone.
		/// </summary>
		public Voltage(Voltage v)
			: base(v.Value)
		{
		}

		public Voltage(double value)
			: base(value)
		{
		}

		public Voltage(SIUnit.PrefixTypes st)
			: base(st)
		{
		}

		public Voltage(SIUnit.PrefixTypes st, float value)
			: base(st, value)
		{
		}

		public static Voltage operator -(Voltage v)
		{
			return new Voltage(-v.Value);
		}

		public static Voltage operator +(Voltage v0, Voltage v1)
		{
			// Either null operand raises ArgumentNullException before any Value is read.
			if (v0 == null || v1 == null)
			{
				throw new ArgumentNullException();
			}
			return new Voltage(v0.Value + v1.Value);
		}

		public static Voltage operator -(Voltage v0, Voltage v1)
		{
			if (v0 == null || v1 == null)
			{
				throw new ArgumentNullException();
			}
			return new Voltage(v0.Value - v1.Value);
		}

		public static Power operator *(Voltage u0, Current u1)
		{
			if (u0 == null || u1 == null)
			{
				throw new ArgumentNullException();
			}
			return new Power(u0.Value * u1.Value);
		}

		public static Resistance operator /(Voltage u0, Current u1)
		{
			if (u0 == null || u1 == null)
			{
				throw new ArgumentNullException();
			}
			// A zero current follows double division, so it yields infinity or NaN instead of
			// throwing.
			return new Resistance(u0.Value / u1.Value);
		}

		/// <summary>
		/// The conversion is explicit, so a double must be cast before it becomes a Voltage.
		/// </summary>
		public static explicit operator Voltage(double d)
		{
			return new Voltage(d);
		}

		public Voltage Clone()
		{
			return (Voltage)clone();
		}

		protected override object clone()
		{
			return new Voltage(this);
		}
	}
}
