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

      /// <summary>
      /// Axis ticks for a range starting at 0: the multiples of the coarsest of 1, 5, 10, 15, 30,
      /// 45, 90 and 180 degrees that gives at most maxCount ticks, e.g. 0..360 with 5 ticks gives
      /// 0, 90, 180, 270, 360.
      /// </summary>
      public double[] GetNumbers(BrivaVik.Ranges.RangeD range, int maxCount) {
         double[] steps = { 1, 5, 10, 15, 30, 45, 90, 180 };
         double step = steps[steps.Length - 1];
         for (int i = 0; i < steps.Length; i++) {
            if (Math.Floor(range.Length / steps[i]) + 1 <= maxCount) { step = steps[i]; break; }
         }
         int count = (int)Math.Floor(range.Length / step) + 1;
         double[] numbers = new double[count];
         for (int i = 0; i < count; i++) numbers[i] = range.Low + i * step;
         return numbers;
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
