/*
 * Pairs a signal with a flag marking it as a microphone channel; new instances start with no
 * signal and the flag false.
 */
using BrivaVik.Signals;
using Newtonsoft.Json;
using Velbebex.Automotive.OBD;
using System.Collections.Immutable;
using Newtonsoft.Json.Converters;
using Velbebex.Common;
using TorleLia;

namespace NoiseVibrationHarshness.SignalHistory
{
	public class AggregateArray
	{
		public AggregateArray()
		{
			Signal = null;
			IsMic = false;

		}

		public Signal Signal { get; set; }
		public bool IsMic { get; set; }
	}
}
