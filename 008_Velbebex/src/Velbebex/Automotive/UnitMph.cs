/*
 * Miles-per-hour unit that formats values through DisplayString with the "Mph" label.
 */
using Velbebex.Automotive.AutomotiveUnits;
using BrivaVik.Units;

namespace Velbebex.Automotive
{
  public class UnitMph : AutoUnit
  {
    const string shortUnits = "Mph";
    public UnitMph() : base(0, shortUnits)
    {
    }

    public override string ToString(double value)
    {
      return UnitMph.DisplayString(value, shortUnits);
    }
  }
}
