using BrivaVik.Units;
using TorleLia.BrivaVik.Core.Units;

namespace NoiseVibrationHarshness
{
    /// <summary>
    /// Tells which road speed unit a unit is; units are matched by name, as the tach controller does.
    /// </summary>
    public static class RoadSpeedUnitExtensions
    {
        public static bool AreKilometersPerHour(this UnitBase unit)
        {
            return unit.Name == RoadSpeedUnits.Kph.Name;
        }

        public static bool AreMilesPerHour(this UnitBase unit)
        {
            return unit.Name == RoadSpeedUnits.Mph.Name;
        }
    }
}
