using BrivaVik.Units;

namespace BrivaVik.Ranges {
   /// <summary> A double range with a unit. </summary>
   public class UnitRange : RangeD {
      /// <summary> The unit of the range. </summary>
      protected BrivaVik.Units.UnitBase unit;

      /// <summary> The current unit used to represent the meaning of the range. </summary>
      public BrivaVik.Units.UnitBase Unit {
         get {
            return unit;
         }
         set {
            // A null unit falls back to StaticUnits.Unit. The constructors that take a UnitBase
            // assign the field directly, so they do not get this fallback.
            if (value == null) {
               unit = StaticUnits.Unit;
            } else {
               unit = value;
            }
         }
      }

      /// <summary> Constructor with zeror, Unit for both Low and High. </summary>
      public UnitRange() { unit = StaticUnits.Unit; }
      /// <summary>  Constructor with Unit for both Low and High to zero. </summary>
      public UnitRange(BrivaVik.Units.UnitBase unit) { this.unit = unit; }
      /// <summary>  Constructor with Unit for both Low and High to zero. </summary>
      public UnitRange(BrivaVik.Units.Unit unit) { this.unit = unit.Base; }
      /// <summary>  Constructor of doubles. </summary>
      public UnitRange(double low, double high) {
         // This constructor sets unit to StaticUnits.Unit; chaining constructors may then
         // assign another one.
         unit = StaticUnits.Unit;
         this.low = low;
         this.high = high;
      }
      /// <summary>  Constructor for Low and High as doubles, Unit as indicated. </summary>
      public UnitRange(BrivaVik.Units.UnitBase unit, double low, double high) : this(low, high) { this.unit = unit; }
      /// <summary> Constructor from an IRange. </summary>
      public UnitRange(BrivaVik.Units.UnitBase unit, IRange r) : this(r.Low, r.High) { this.unit = unit; }
      /// <summary> Copy constructor. </summary>
      public UnitRange(UnitRange r) : this(r.low, r.high) { unit = r.unit; }

      /// <summary> Returns string in the form of: [{Low}{Unit Symbol}, {High}{Unit Symbol}]. </summary>
      public override string ToString() { return "[" + unit.ToString(low) + "," + unit.ToString(high) + "]"; }
      /// <summary> Returns string in the form of: [{Low}{Unit Symbol}, {High}{Unit Symbol}], using the format provided for the low and high and the symbol for the unit. </summary>
      public string ToString(string format) { return "[" + unit.ToString(low, format) + "," + unit.ToString(high, format) + "]"; }
   }
}
