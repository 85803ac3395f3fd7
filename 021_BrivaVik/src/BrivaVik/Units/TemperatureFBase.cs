using System;
using System.Xml.Serialization;

namespace BrivaVik.Units {
   /// <summary> The definition of Farenheit for the temperature unit, T. </summary>
   [Serializable]
   public class TemperatureFBase : UnitBase {
      
      /// <summary> Constructor. </summary>
      public TemperatureFBase() :
         base('F',
            "Farenheit", TemperatureBase.DegreeChar + "F",
            "Ferinheight") { }

      /// <summary> Creates a TemperatureF. </summary>
      public override Unit Create() { return new TemperatureF(); }
      /// <summary> Creates a TemperatureF. </summary>
      public override Unit Create(double value) { return new TemperatureF(value); }
   }
}
