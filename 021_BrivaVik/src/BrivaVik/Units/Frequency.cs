
/*
 * Frequency value tied to one of the frequency unit bases (Hz, rpm or cpm), held in b and returned
 * by UnitBase. Operators keep the left operand's base and combine the stored numbers as they are,
 * with no conversion between bases, so 1 Hz + 60 rpm gives 61 in Hz.
 */
namespace BrivaVik.Units
{
	public class Frequency : SIDerivedUnit
	{
		readonly UnitBase b;

		public static Frequency operator -(Frequency f)
		{
			return new Frequency(f.Base, -f.Value);
		}

		/// <summary>
		/// The reciprocal ignores b, so a value in rpm is inverted as if it were in Hz.
		/// </summary>
		public static Time operator ~(Frequency f)
		{
			return new Time(1.0f / f.Value);
		}

		public static Frequency operator +(Frequency f0, Frequency f1)
		{
			return new Frequency(f0.Base, f0.Value + f1.Value);
		}

		public static Frequency operator -(Frequency f0, Frequency f1)
		{
			return new Frequency(f0.Base, f0.Value - f1.Value);
		}

		public static SIUnit operator /(Frequency f0, Frequency f1)
		{
			return new SIUnit(f0.Value / f1.Value);
		}

		/// <summary>
		/// A double cast always gets the hertz base; use the UnitBase constructors to get rpm or
		/// cpm.
		/// </summary>
		public static explicit operator Frequency(double d)
		{
			return new Frequency(FrequencyBase.Instance, d);
		}

		public static explicit operator Time(Frequency f)
		{
			return new Time(1.0f / f.Value);
		}

		public static implicit operator double(Frequency f)
		{
			return f.Value;
		}

		protected override UnitBase UnitBase
		{
			get
			{
				return b;
			}
		}

		public Frequency()
			: this(FrequencyBase.Instance)
		{
		}

		public Frequency(double value)
			: this(FrequencyBase.Instance, value)
		{
		}

		public Frequency(Frequency unit)
			: base((SIDerivedUnit)unit)
		{
			b = unit.b;
		}

		public Frequency(UnitBase unitBase)
			: base()
		{
			b = unitBase;
		}

		public Frequency(UnitBase unitBase, double value)
			: base(value)
		{
			b = unitBase;
		}

		public new Frequency Clone()
		{
			return (Frequency)clone();
		}

		protected override object clone()
		{
			return new Frequency(this);
		}
	}
}
