using System;

namespace BrivaVik.Units {
   /// <summary> Describes the unit of measureif CAD, used in place of Degrees. </summary>
   [Serializable]
   public class CADBase:UnitBase {
      /// <summary> Constructor. </summary>
      public CADBase() : base('@', "CAD", 
         string.Format("{0}CAD",TemperatureBase.DegreeChar),
         "CAD") {}

      /// <summary> Creates a string representing the double value with the unit symbol. </summary>
      public override string ToString(double value) {
         return ToString(value,CAD.Style.CAD360);
      }
      /// <summary> Creates a string representing the double value with the unit symbol. </summary>
      public override string ToString(double value, string format) {
         return ToString(value,CAD.Style.CAD360, format);
      }

      /// <summary> Creates a string representing the double value with the unit symbol based on the modulus provided. </summary>
      public string ToString(double value, CAD.Style style) {
         // A value equal to the modulus is kept, so 360 prints as 360 rather than 0 under CAD360.
         // Double % keeps the sign, so -90 stays -90, and 400 prints as 40.
         if (value == (double)style) return value.ToString() + Symbol;
         return ((double)(value % (int)style)).ToString() + Symbol;
      }
      /// <summary> Creates a string representing the double value with the unit symbol based on the modulus provided. </summary>
      public string ToString(double value, CAD.Style style, string format) {
         // This uses the same rule, with format applied to the reduced value.
         if (value == (double)style) return value.ToString(format) + Symbol;
         return ((double)(value % (int)style)).ToString(format) + Symbol;
      }
   }
}
