using System;
using System.Xml.Serialization;
using BrivaVik.Units;

namespace BrivaVik.Units {
   /// <summary>
   	/// CAD units (Return angle rotation).
	/// </summary>
	public class CAD : Unit {
      protected override UnitBase UnitBase { get { return StaticUnits.CAD; } }

		/// <summary> Indication of selection of CAD modulus, 360 degrees vs 720 degrees. </summary>
      public enum Style { CAD360 = 360, CAD720 = 720 }

		/// <summary> Indication of selection of CAD modulus, 360 degrees vs 720 degrees. </summary>
		private Style _style;
      
      /// <summary> Constructor to create the class with a value of 0 degrees and a CAD range from 0 to 360. </summary>
		public CAD() : base() { _style = Style.CAD360; }
      /// <summary> Constructor to create the class with a value of 0 degrees and the CAD range defined by the style input. </summary>
		public CAD(Style style) : base() { _style = style; }
      /// <summary> Constructor to create the class with the select value and a CAD range from 0 to 360. </summary>
		public CAD(double value) : base(value) { _style = Style.CAD360; }
      /// <summary> Constructor to create the class with the select value and style defining the CAD range. </summary>
		public CAD(double value, Style style) : base(value) { _style = style; }

      /// <summary> Copy constructor. </summary>
		public CAD(CAD unit) : base(unit) { _style = unit._style; }

      /// <summary> Copy constructor. </summary>
		public CAD Clone() { return new CAD(this); }

      /// <summary> Returns the CAD value as a string with the associated Symbol. This symbol is actually a degree, the same used in temeparture. </summary>
		public override string ToString() {
			// The instance's style is passed through, so 540 prints as 540 under CAD720 but as 180
			// under CAD360.
			return ((CADBase)UnitBase).ToString(_value, _style);
		}
      /// <summary> Returns the CAD value as a string with the associated Symbol with the number formatted with the input format string. This symbol is actually a degree, the same used in temeparture. </summary>
		public override string ToString(string format) {
         return ((CADBase)UnitBase).ToString(_value, _style, format);
		}
      
      /// <summary> See Clone. </summary>
		protected override Object clone() { return Clone(); }

      /// <summary> Converts the input double into a CAD with the CAD360 style. </summary>
		public static explicit operator CAD(double d) {
			// A plain double always becomes the CAD360 style. Use the constructor to get CAD720.
			return new CAD(d);
		}
      /// <summary> Converts the input CAD into a double (the value only, not the range). </summary>
		public static explicit operator double(CAD u) {
			return u.Value;
		}
	}
}
