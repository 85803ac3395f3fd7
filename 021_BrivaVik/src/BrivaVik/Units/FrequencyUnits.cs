/*
 * Defines three singleton frequency unit bases (hertz, revolutions per minute, cycles per minute),
 * all with inverse Time as their dimension and all creating Frequency values bound to themselves.
 * FrequencyUnitFactory finds a singleton by save id or symbol. FrequencyUnitConverter rescales
 * plain numbers, RangeD ranges and whole SignalF spectra by 60 between hertz and the per-minute
 * units.
 */
using System;
using BrivaVik.Signals;
using BrivaVik.Ranges;
using Velbebex;

namespace BrivaVik.Units
{
	[Serializable]
	public class FrequencyBase : SIDerivedUnitBase
	{
		public static FrequencyBase Instance = new FrequencyBase();

		/// <summary>
		/// The private constructor leaves the static Instance field as the only instance, so
		/// callers compare against or pass that singleton.
		/// </summary>
		FrequencyBase()
			: base('s', "Frequency", "Hertz", "Duration<sup>-1</sup>")
		{
			this.mulPrefUnit = mulBaseUnit = new SIBaseUnitBase[] { };
			this.divPrefUnit = divBaseUnit = new SIBaseUnitBase[] { StaticUnits.Time };
		}

		/// <summary>
		/// Create passes this, so each value it makes remembers which of the three bases it belongs
		/// to.
		/// </summary>
		public override Unit Create()
		{
			return new Frequency(this);
		}

		public override Unit Create(double value)
		{
			return new Frequency(this, value);
		}
	}

	[Serializable]
	public class FrequencyRpm : SIDerivedUnitBase
	{
		public static FrequencyRpm Instance = new FrequencyRpm();

		FrequencyRpm()
			: base('R', "Frequency", "Revolution per Minute", "Duration<sup>-1</sup>")
		{
			this.mulPrefUnit = mulBaseUnit = new SIBaseUnitBase[] { };
			this.divPrefUnit = divBaseUnit = new SIBaseUnitBase[] { StaticUnits.Time };
		}

		public override Unit Create()
		{
			return new Frequency(this);
		}

		public override Unit Create(double value)
		{
			return new Frequency(this, value);
		}
	}

	[Serializable]
	public class FrequencyCpm : SIDerivedUnitBase
	{
		public static FrequencyCpm Instance = new FrequencyCpm();

		FrequencyCpm()
			: base('c', "Frequency", "Cycles per Minute", "Duration<sup>-1</sup>")
		{
			this.mulPrefUnit = mulBaseUnit = new SIBaseUnitBase[] { };
			this.divPrefUnit = divBaseUnit = new SIBaseUnitBase[] { StaticUnits.Time };
		}

		public override Unit Create()
		{
			return new Frequency(this);
		}

		public override Unit Create(double value)
		{
			return new Frequency(this, value);
		}
	}

	public static class FrequencyUnitFactory
	{
		/// <summary>
		/// Checks rpm, then cpm, then Hz. An unmatched id gives a new plain UnitBase rather than
		/// null, so the result is never null.
		/// </summary>
		public static UnitBase Create(char saveId)
		{
			if(saveId == FrequencyRpm.Instance.SaveID)
				return FrequencyRpm.Instance;
			else if(saveId == FrequencyCpm.Instance.SaveID)
				return FrequencyCpm.Instance;
			else if(saveId == FrequencyBase.Instance.SaveID)
				return FrequencyBase.Instance;
			else
				return new UnitBase();
		}

		public static UnitBase Create(string symbol)
		{
			if (symbol == FrequencyRpm.Instance.Symbol)
				return FrequencyRpm.Instance;
			else if (symbol == FrequencyCpm.Instance.Symbol)
				return FrequencyCpm.Instance;
			else if (symbol == FrequencyBase.Instance.Symbol)
				return FrequencyBase.Instance;
			else
				return new UnitBase();
		}

		/// <summary>
		/// The returned order is Hz, rpm, cpm.
		/// </summary>
		public static UnitBase[] GetUnits()
		{
			return new UnitBase[] { FrequencyBase.Instance, FrequencyRpm.Instance, FrequencyCpm.Instance };
		}
	}

	public static class FrequencyUnitConverter
	{
		/// <summary>
		/// Only rpm and cpm bases are rescaled, so 2 becomes 120 for rpm; for Hz or any other base
		/// the value passes through unchanged.
		/// </summary>
		public static double HzToRpm(double value, UnitBase unitBase)
		{
			if(unitBase is FrequencyRpm || unitBase is FrequencyCpm)
				return value * 60.0;
			else
				return value;
		}

		public static double RpmToHz(double value, UnitBase unitBase)
		{
			if(unitBase is FrequencyRpm || unitBase is FrequencyCpm)
				return value / 60.0;
			else
				return value;
		}

		public static RangeD RpmToHz(RangeD value, UnitBase unitBase)
		{
			if (unitBase is FrequencyRpm || unitBase is FrequencyCpm)
				return value / 60.0;
			else
				return value;
		}

		/// <summary>
		/// Scales spectrum.Data in place by 60 through the IMaths service resolved from SimpleIoC,
		/// with no unit check, then calls Invalidate once the data has changed.
		/// </summary>
		public static void HzToRpm(SignalF spectrum)
		{
			SimpleIoC.Current.Resolve<NorleFen.Performance.IMaths>().MultiplyConstant(spectrum.Data, 60.0f);
			spectrum.Invalidate();
		}

		public static void RpmToHz(SignalF spectrum)
		{
			SimpleIoC.Current.Resolve<NorleFen.Performance.IMaths>().DivideByConstant(spectrum.Data, 60.0f);
			spectrum.Invalidate();
		}
	}
}
