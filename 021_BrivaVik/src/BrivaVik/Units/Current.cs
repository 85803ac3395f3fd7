/*
 * Electric current as an SI base unit, with arithmetic operators, a Current-times-Voltage product
 * that yields Power, and a typed Clone.
 */
using System;

namespace BrivaVik.Units
{
	public class Current : SIBaseUnit
	{
		public static Current operator -(Current c)
		{
			return new Current(-c.Value);
		}

		/// <summary>
		/// The binary operators reject a null operand with ArgumentNullException; unary minus has
		/// no such check.
		/// </summary>
		public static Current operator +(Current c0, Current c1)
		{
			if(c0 == null || c1 == null)
				throw new ArgumentNullException();

			return new Current(c0.Value + c1.Value);
		}

		public static Current operator -(Current c0, Current c1)
		{
			if(c0 == null || c1 == null)
				throw new ArgumentNullException();

			return new Current(c0.Value - c1.Value);
		}

		/// <summary>
		/// Power is the raw product of the two values, so 2 A times 5 V gives a Power of 10.
		/// </summary>
		public static Power operator *(Current u0, Voltage u1)
		{
			if(u0 == null || u1 == null)
				throw new ArgumentNullException();

			return new Power(u0.Value * u1.Value);
		}


		public static explicit operator Current(double d)
		{
			return new Current(d);
		}

		protected override UnitBase UnitBase
		{
			get
			{
				return StaticUnits.Current;
			}
		}

		public Current()
			: base()
		{
		}

		public Current(Current u)
			: base(u.Value)
		{
		}

		public Current(double value)
			: base(value)
		{
		}

		public Current(SIUnit.PrefixTypes st)
			: base(st)
		{
		}

		public Current(SIUnit.PrefixTypes st, float value)
			: base(st, value)
		{
		}

		/// <summary>
		/// Hides the base Clone to return a Current; it calls the overridable clone, which copies
		/// through the Current(Current) constructor.
		/// </summary>
		public new Current Clone()
		{
			return (Current)clone();
		}

		protected override object clone()
		{
			return new Current(this);
		}
	}
}
