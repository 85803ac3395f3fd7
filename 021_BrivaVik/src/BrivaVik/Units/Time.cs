namespace BrivaVik.Units
{
	/// <summary> A duration in seconds. </summary>
	public class Time : SIBaseUnit
	{
		public static Time operator -(Time t) { return new Time(-t.Value); }
		public static Time operator +(Time t0, Time t1) { return new Time(t0.Value + t1.Value); }
		public static Time operator -(Time t0, Time t1) { return new Time(t0.Value - t1.Value); }

		/// <summary> The reciprocal of a duration is a frequency in hertz. </summary>
		public static Frequency operator ~(Time t) { return new Frequency(1.0 / t.Value); }

		public static explicit operator Time(double d) { return new Time(d); }
		public static explicit operator double(Time t) { return t.Value; }

		protected override UnitBase UnitBase { get { return StaticUnits.Time; } }

		public Time() { }
		public Time(double value) : base(value) { }
		public Time(Time t) : base(t) { }

		public new Time Clone() { return (Time)clone(); }

		protected override object clone() { return new Time(this); }
	}
}
