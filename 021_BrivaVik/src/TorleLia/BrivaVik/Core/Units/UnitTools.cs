/*
 * Builds an array of unit descriptors, one per listed unit family, in the fixed order shown. The
 * three frequency entries are shared static Instance objects, so they are the same objects on
 * every call. All the others are constructed fresh, so each call returns new objects for those
 * entries.
 */
using System.Collections.Generic;
using BrivaVik.Units;

namespace TorleLia.BrivaVik.Core.Units
{
    public static class UnitTools
    {
        public static UnitBase[] GetKnownUnitTypes()
        {
            List<UnitBase> list = new List<UnitBase>();
            // The three frequency entries reuse existing singletons rather than being constructed
            // here.
            list.Add(FrequencyBase.Instance);
            list.Add(FrequencyRpm.Instance);
            list.Add(FrequencyCpm.Instance);
            list.Add(new CADBase());
            list.Add(new CapacitanceBase());
            list.Add(new ComponentValueBase());
            list.Add(new ConductanceBase());
            list.Add(new CurrentBase());
            list.Add(new ElectricChargeBase());
            list.Add(new InductanceBase());
            list.Add(new IntegerBase());
            list.Add(new IntensityBase());
            list.Add(new LengthBase());
            list.Add(new MagneticFluxBase());
            list.Add(new MassBase());
            list.Add(new PercentageBase());
            list.Add(new PowerBase());
            list.Add(new PressureBase());
            list.Add(new PressureBarBase());
            list.Add(new PressurePsiBase());
            list.Add(new ResistanceBase());
            list.Add(new SIUnitBase());
            list.Add(new TemperatureBase());
            list.Add(new TemperatureFBase());
            list.Add(new TimeBase());
            // The plain UnitBase is included as an entry of its own.
            list.Add(new UnitBase());
            list.Add(new VelocityBase());
            list.Add(new VoltageBase());
            list.Add(new VolumeBase());
            // ToArray copies the list, so changing the returned array does not affect later calls.
            return list.ToArray();
        }
    }
}
