using System.Xml.Serialization;

namespace BrivaVik.Units {
	/// <summary> The unit describing the unit of measurement, Farad, for capacitence, C. </summary>
	public class Capacitance : SIDerivedUnit {
      #region Static
      /// <summary> Unary invert operator for the value contained within. </summary>
      public static Capacitance operator -(Capacitance t) { return new Capacitance(-t.Value); }
      /// <summary> Adds the numerical values of the two objects together. </summary>
      public static Capacitance operator +(Capacitance t0, Capacitance t1) { return new Capacitance(t0.Value + t1.Value); }
      /// <summary> Subtracts the numerical value of the second object from the first. </summary>
      public static Capacitance operator -(Capacitance t0, Capacitance t1) { return new Capacitance(t0.Value - t1.Value); }
      /// <summary> Devides the two values together and returns the result. </summary>
      public static SIUnit operator /(Capacitance t0, Capacitance t1) { return new SIUnit(t0.Value / t1.Value); }
      /// <summary> Converts the value to a double removing the unit. </summary>
      public static explicit operator double(Capacitance u) { return u.Value; }
      /// <summary> Makes a new object from a double. </summary>
      public static explicit operator Capacitance(double value) { return new Capacitance(value); }
      #endregion

      /// <summary>
      /// Arithmetic on this type works on raw values. Dividing two capacitances returns a
      /// dimensionless SIUnit, and a zero divisor gives the usual double Infinity or NaN.
      /// </summary>
      protected override UnitBase UnitBase { get { return StaticUnits.Capacitance; } }
      /// <summary> Constructor with default SI base value. </summary>
      public Capacitance() : base() { }
		/// <summary> Copy constructor. </summary>
		public Capacitance(Capacitance unit) : base(unit) { }
		/// <summary> Constructor. </summary>
		public Capacitance(double value) : base(value) { }
		/// <summary> Constructs with an alternate SI base (the exponential value). </summary>
		public Capacitance(SIUnit.PrefixTypes st) : base(st) { }
		/// <summary> Constructs with an alternate SI base (the exponential value). </summary>
		public Capacitance(SIUnit.PrefixTypes st, float value) : base(st, value) { }
		/// <summary> Copy constructor. </summary>
		public Capacitance Clone() { return (Capacitance)clone(); }
		/// <summary> Copy constructor. </summary>
		protected override object clone() { return new Capacitance(this); }
	}
}
