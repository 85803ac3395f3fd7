/*
 * Offers one Create overload per element type (double, float, short and int). Each overload picks
 * a byte width and a write delegate and passes the remaining arguments on to the ComponentData<T>
 * constructor. The widths are 8 for double, 4 for float and int, and 2 for short, matching those
 * .NET types' sizes. In each lambda, a.Write(b) binds at compile time to the Write overload for
 * that element type. Optional arguments default to null, false or NaN and pass through unchanged.
 */
using System.Collections.Generic;

namespace AtfxTools
{
	public static class ComponentData
	{
		public static ComponentData<double> Create(string name, IEnumerable<double> data, bool isTimeData = false, int? obdiiPid = null, string pidDescription = null, string pidFormula = null, string unitsSymbol = null, double startValue = double.NaN, double difference = double.NaN)
		{
			// The constructor takes isTimeData after unitsSymbol, so it is moved here. Any new
			// overload must keep this argument order.
			return new ComponentData<double>(name, 8, data, (a, b) => a.Write(b), obdiiPid, pidDescription, pidFormula, unitsSymbol, isTimeData, startValue, difference);
		}

		public static ComponentData<float> Create(string name, IEnumerable<float> data, bool isTimeData = false, int? obdiiPid = null, string pidDescription = null, string pidFormula = null, string unitsSymbol = null, double startValue = double.NaN, double difference = double.NaN)
		{
			return new ComponentData<float>(name, 4, data, (a, b) => a.Write(b), obdiiPid, pidDescription, pidFormula, unitsSymbol, isTimeData, startValue, difference);
		}

		public static ComponentData<short> Create(string name, IEnumerable<short> data, bool isTimeData = false, int? obdiiPid = null, string pidDescription = null, string pidFormula = null, string unitsSymbol = null, double startValue = double.NaN, double difference = double.NaN)
		{
			return new ComponentData<short>(name, 2, data, (a, b) => a.Write(b), obdiiPid, pidDescription, pidFormula, unitsSymbol, isTimeData, startValue, difference);
		}
		
		public static ComponentData<int> Create(string name, IEnumerable<int> data, bool isTimeData = false, int? obdiiPid = null, string pidDescription = null, string pidFormula = null, string unitsSymbol = null, double startValue = double.NaN, double difference = double.NaN)
		{
			return new ComponentData<int>(name, 4, data, (a, b) => a.Write(b), obdiiPid, pidDescription, pidFormula, unitsSymbol, isTimeData, startValue, difference);
		}
	}
}
