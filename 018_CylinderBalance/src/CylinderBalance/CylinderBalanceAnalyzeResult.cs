/*
 * Collects the outputs of a cylinder balance analysis as settable properties: the echoed inputs,
 * derived signals and spectrum, ripple and noise measures, per-cylinder data, and any exception or
 * warning. Every property starts at its default value, so consumers see null signals and arrays
 * and zero counts until something assigns them.
 */
using Velbebex.Automotive;
using BrivaVik.Signals;
using BrivaVik.Units;

namespace CylinderBalance
{
	public class CylinderBalanceAnalyzeResult
	{
		public CylinderBalanceAnalyzeResult()
		{
		}
		/// <summary>
		/// Builds an error result in which only Exception is set and every other property keeps its
		/// default.
		/// </summary>
		public CylinderBalanceAnalyzeResult(System.Exception e)
			:
			this()
		{
			Exception = e;
		}

		public System.Exception Exception { get; set; }

		public SignalS Signal { get; set; }
		public SignalS Trigger { get; set; }
		public TriggerTypes TriggerType { get; set; }
		public double[] TriggerEvents { get; set; }
		public int CylinderCount { get; set; }
		public SignalF FilteredSignal { get; set; }
		public Signal RawEngineSpeed { get; set; }
		public SignalF EngineSpeed { get; set; }
		public SignalF Spectrum { get; set; }
		public Voltage RippleAmplitude { get; set; }
		public Voltage NoiseFloor { get; set; }
		public Percentage NoiseFactor { get; set; }
		public double[] RippleTimes { get; set; }

		public double Rpm { get; set; }
		public int CycleCount { get; set; }

		public double[] Times { get; set; }
		public double[] VirtualTriggers { get; set; }
		public int TotalMisfireCount { get; set; }
		public int CylinderMaxMisfireIndex { get; set; }
		public Cylinder[] Cylinder { get; set; }
		public float VariationMaxValue { get; set; }
		public SignalF CoeffSignal { get; set; }
		public string Warning { get; set; }
	}
}
