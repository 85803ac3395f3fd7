/*
 * Keeps one lazily built instance of each unit type and hands it out through read-only properties,
 * then turns a saved one-character id back into one of those instances. Load first looks the id up
 * in UnitBase.UnitsBySaveId. If the id is not there, it touches the units one at a time in the
 * order of the all array and looks again after each one, so only as many units are built as it
 * takes to find the id. LoadUnit builds on Load to read a unit followed by its value.
 */
using System;
using System.IO;
using Converters;
using TorleLia.BrivaVik.Core.Units;

namespace BrivaVik.Units
{
	/// <summary>
	/// The shared instance of each unit. Each is made on first use and on its own, so a unit whose
	/// identity is held in a resource this source does not include throws
	/// <see cref="HiddenValueException"/> when it is used, and only then; the others work.
	/// </summary>
	public static class StaticUnits
	{
		/// <summary>
		/// Each Lazy uses the default thread-safe mode, so concurrent first reads build only one
		/// instance. If a constructor throws, that mode keeps the exception and throws it again on
		/// every later read of the same property, while the other units are unaffected.
		/// </summary>
		private static readonly Lazy<UnitBase> unit = new Lazy<UnitBase>(() => new UnitBase());
		private static readonly Lazy<SIUnitBase> siUnit = new Lazy<SIUnitBase>(() => new SIUnitBase());
		private static readonly Lazy<SIBaseUnitBase> time = new Lazy<SIBaseUnitBase>(() => new TimeBase());
		private static readonly Lazy<SIBaseUnitBase> length = new Lazy<SIBaseUnitBase>(() => new LengthBase());
		private static readonly Lazy<SIBaseUnitBase> mass = new Lazy<SIBaseUnitBase>(() => new MassBase());
		private static readonly Lazy<SIBaseUnitBase> current = new Lazy<SIBaseUnitBase>(() => new CurrentBase());
		private static readonly Lazy<SIBaseUnitBase> intensity = new Lazy<SIBaseUnitBase>(() => new IntensityBase());
		private static readonly Lazy<SIDerivedUnitBase> voltage = new Lazy<SIDerivedUnitBase>(() => new VoltageBase());
		private static readonly Lazy<SIDerivedUnitBase> resistance = new Lazy<SIDerivedUnitBase>(() => new ResistanceBase());
		private static readonly Lazy<SIDerivedUnitBase> conductance = new Lazy<SIDerivedUnitBase>(() => new ConductanceBase());
		private static readonly Lazy<SIDerivedUnitBase> power = new Lazy<SIDerivedUnitBase>(() => new PowerBase());
		private static readonly Lazy<SIDerivedUnitBase> velocity = new Lazy<SIDerivedUnitBase>(() => new VelocityBase());
		private static readonly Lazy<SIDerivedUnitBase> volume = new Lazy<SIDerivedUnitBase>(() => new VolumeBase());
		private static readonly Lazy<SIDerivedUnitBase> magneticFlux = new Lazy<SIDerivedUnitBase>(() => new MagneticFluxBase());
		private static readonly Lazy<SIDerivedUnitBase> electricCharge = new Lazy<SIDerivedUnitBase>(() => new ElectricChargeBase());
		private static readonly Lazy<SIDerivedUnitBase> capacitance = new Lazy<SIDerivedUnitBase>(() => new CapacitanceBase());
		private static readonly Lazy<SIDerivedUnitBase> inductance = new Lazy<SIDerivedUnitBase>(() => new InductanceBase());
		private static readonly Lazy<SIDerivedUnitBase> pressure = new Lazy<SIDerivedUnitBase>(() => new PressureBase());
		private static readonly Lazy<PressureBarBase> pressureBar = new Lazy<PressureBarBase>(() => new PressureBarBase());
		private static readonly Lazy<PressurePsiBase> pressurePsi = new Lazy<PressurePsiBase>(() => new PressurePsiBase());
		private static readonly Lazy<PercentageBase> percentage = new Lazy<PercentageBase>(() => new PercentageBase());
		private static readonly Lazy<IntegerBase> integer = new Lazy<IntegerBase>(() => new IntegerBase());
		private static readonly Lazy<UnitBase> temperature = new Lazy<UnitBase>(() => new TemperatureBase());
		private static readonly Lazy<UnitBase> temperatureF = new Lazy<UnitBase>(() => new TemperatureFBase());
		private static readonly Lazy<CADBase> cad = new Lazy<CADBase>(() => new CADBase());
		private static readonly Lazy<ComponentValueBase> componentValue = new Lazy<ComponentValueBase>(() => new ComponentValueBase());
		private static readonly Lazy<BinaryUnitBase> binaryUnit = new Lazy<BinaryUnitBase>(() => new BinaryUnitBase());
		private static readonly Lazy<BinaryUnitBase> bytes = new Lazy<BinaryUnitBase>(() => new BytesBase());

		public static UnitBase Unit { get { return unit.Value; } }
		public static SIUnitBase SIUnit { get { return siUnit.Value; } }
		public static SIBaseUnitBase Time { get { return time.Value; } }
		public static SIBaseUnitBase Length { get { return length.Value; } }
		public static SIBaseUnitBase Mass { get { return mass.Value; } }
		public static SIBaseUnitBase Current { get { return current.Value; } }
		public static SIBaseUnitBase Intensity { get { return intensity.Value; } }
		public static SIDerivedUnitBase Voltage { get { return voltage.Value; } }
		public static SIDerivedUnitBase Resistance { get { return resistance.Value; } }
		public static SIDerivedUnitBase Conductance { get { return conductance.Value; } }
		public static SIDerivedUnitBase Power { get { return power.Value; } }
		public static SIDerivedUnitBase Velocity { get { return velocity.Value; } }
		public static SIDerivedUnitBase Volume { get { return volume.Value; } }
		public static SIDerivedUnitBase MagneticFlux { get { return magneticFlux.Value; } }
		public static SIDerivedUnitBase ElectricCharge { get { return electricCharge.Value; } }
		public static SIDerivedUnitBase Capacitance { get { return capacitance.Value; } }
		public static SIDerivedUnitBase Inductance { get { return inductance.Value; } }
		/// <summary>
		/// Frequency has no Lazy field here; it is read from FrequencyBase.Instance and is built
		/// however FrequencyBase builds it.
		/// </summary>
		public static SIDerivedUnitBase Frequency { get { return FrequencyBase.Instance; } }
		public static SIDerivedUnitBase Pressure { get { return pressure.Value; } }
		public static PressureBarBase PressureBar { get { return pressureBar.Value; } }
		public static PressurePsiBase PressurePsi { get { return pressurePsi.Value; } }
		public static PercentageBase Percentage { get { return percentage.Value; } }
		public static IntegerBase Integer { get { return integer.Value; } }
		public static UnitBase Temperature { get { return temperature.Value; } }
		public static UnitBase TemperatureF { get { return temperatureF.Value; } }
		public static CADBase CAD { get { return cad.Value; } }
		public static ComponentValueBase ComponentValue { get { return componentValue.Value; } }
		public static BinaryUnitBase BinaryUnit { get { return binaryUnit.Value; } }
		public static BinaryUnitBase Byte { get { return bytes.Value; } }

		/// <summary> Every shared unit, in the order a save id is looked up. </summary>
		private static readonly Func<UnitBase>[] all =
		{
			() => Time, () => Current, () => Frequency, () => FrequencyRpm.Instance, () => FrequencyCpm.Instance,
			() => Temperature, () => TemperatureF, () => CAD, () => Capacitance, () => ElectricCharge,
			() => SIUnit, () => Unit, () => Byte, () => RoadSpeedUnits.Mph, () => RoadSpeedUnits.Kph,
			() => Voltage, () => Length, () => Mass, () => Intensity, () => Resistance, () => Conductance,
			() => Power, () => Velocity, () => Volume, () => MagneticFlux, () => Inductance, () => Pressure,
			() => PressureBar, () => PressurePsi, () => Percentage, () => Integer, () => ComponentValue,
		};

		/// <summary>
		/// Reads a save id written by <see cref="UnitBase.Save"/> and returns the shared unit with
		/// that id. A unit whose id is hidden cannot be matched.
		/// </summary>
		public static UnitBase Load(BinaryReader br)
		{
			// The id is one char decoded with the reader's encoding, so the reader must use the
			// encoding the writer used.
			char id = br.ReadChar();
			UnitBase found;
			// The bound is inclusive on purpose: there is one table lookup before each unit is
			// touched and a last one after the final unit, and the break then stops before all[i]
			// would run past the end. For example, with the 32 entries above the table is checked
			// up to 33 times and at most 32 units are touched.
			for (int i = 0; i <= all.Length; i++)
			{
				// Each lookup locks UnitBase.UnitsBySaveId itself, and the lock is let go before
				// any unit is built, so building a unit never runs under this method's lock.
				lock (UnitBase.UnitsBySaveId)
				{
					// An id that is already known returns on the first pass without building
					// anything.
					if (UnitBase.UnitsBySaveId.TryGetValue(id, out found)) return found;
				}
				if (i == all.Length) break;
				// Each entry is a getter, so calling it forces that unit to be built; entries such
				// as FrequencyRpm.Instance or RoadSpeedUnits.Mph reach units with no property
				// here. A hidden unit's HiddenValueException or a failed type's
				// TypeInitializationException is swallowed so the search goes on; any other
				// exception leaves Load.
				try { all[i](); }
				catch (HiddenValueException) { }
				catch (TypeInitializationException) { }
			}
			// Reached only when every unit has been touched and the id is still unknown, for
			// example an id that belongs to a hidden unit or a corrupt byte.
			throw new BrivaVik.Data.Files.BrivaVikFileErrorException("Unknown unit save id '" + id + "'.");
		}

		/// <summary> Reads a value saved in the old form: the unit's save id, then the value. </summary>
		public static Unit LoadUnit(BinaryReader br)
		{
			// The id must be consumed first because the value follows it in the stream; if Load
			// throws, no double is read.
			UnitBase ub = Load(br);
			return ub.Create(br.ReadDouble());
		}
	}
}
