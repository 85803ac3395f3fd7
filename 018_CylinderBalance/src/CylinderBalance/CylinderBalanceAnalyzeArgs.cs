/*
 * Bundles the inputs for a cylinder balance analysis: the measured signal, the trigger signal and
 * its type, the cylinder count and an optional fire order.
 */
using Velbebex.Automotive;
using Velbebex.Common;
using BrivaVik.Signals;
using BrivaVik.Units;
using System.Linq.Expressions;

namespace CylinderBalance
{
	public readonly struct CylinderBalanceAnalyzeArgs
	{
		public readonly SignalS Signal;
		public readonly SignalS Trigger;
		public readonly TriggerTypes TriggerType;
		public readonly int CylinderCount;
		public readonly int[] FireOrder;
		public CylinderBalanceAnalyzeArgs
		(
			SignalS signal,
			SignalS trigger,
			TriggerTypes triggerType,
			int cylinderCount
		)
		{
			Signal = signal;
			Trigger = null;
			TriggerType = TriggerTypes.None;
			CylinderCount = cylinderCount;
			// FireOrder stays null unless the five-argument constructor, which chains here,
			// assigns it afterwards.
			FireOrder = null;

			Trigger = trigger;
			TriggerType = triggerType;
		}
		public CylinderBalanceAnalyzeArgs
		(
			SignalS signal,
			SignalS trigger,
			TriggerTypes triggerType,
			int cylinderCount,
			int[] fireOrder
		)
			:
			this(signal, trigger, triggerType, cylinderCount)
		{
			FireOrder = fireOrder;
		}
	}
}
