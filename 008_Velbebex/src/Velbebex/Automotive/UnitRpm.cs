/*
 * Revolutions-per-minute unit that formats values through DisplayString with the "RPM" label.
 */
using Velbebex.Automotive.AutomotiveUnits;

namespace Velbebex.Automotive
{
  public class UnitRpm: AutoUnit
  {
    const string ShortUnits = "RPM";

    public UnitRpm() : base(0, ShortUnits)
    {
    }

    public override string ToString(double value)
    {
      return UnitRpm.DisplayString(value, ShortUnits);
    }
  }
}
