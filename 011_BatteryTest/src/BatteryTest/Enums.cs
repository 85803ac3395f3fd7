/*
 * Shared enumerations for the battery test: battery condition, charging status, report section,
 * system voltage and the Pass/Warn/Fail/None grade.
 */
using System.ComponentModel;
using MelnoZa.Common;

#pragma warning disable CS1591, S1591

namespace BatteryTest
{
	public enum BatteryCondition : int
	{
		Ok,
		Replace,
		Recharge
	}

	public enum ChargingStatus : int
	{
		Charging,
		Not_Charging,
		Too_High
	}

	public enum ResultSection : int
	{
		Battery,
		Motor,
		Charging,
		ExtendedDrop
	}

	[TypeConverter(typeof(EnumDescConverter))]
	public enum SystemVoltage : int
	{
		[Description("12V")]
		Volts12 = 12,
		[Description("24V")]
		Volts24 = 24
	}

	public enum TestResult : int
	{
		Pass,
		Warn,
		Fail,
		None
	}
}
