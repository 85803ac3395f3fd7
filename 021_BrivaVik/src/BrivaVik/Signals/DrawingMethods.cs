using BrivaVik.Controls;

namespace BrivaVik.Signals
{
	/// <summary> The drawing method of the signal </summary>
	public enum DrawingMethods
	{
		///<summary> MinMax, no restrictions </summary>
		MinMax,
		///<summary> MinMax, restricted to output maximum </summary>
		Average,
		///<summary> Exact </summary>
		Literal,

		// The names the signal classes, the view and the callers use for the same two methods:
		// each pixel column drawn from the min to the max of its samples, or the averages of the
		// columns joined by lines.
		MINMAX = MinMax,
		full = MinMax,
		LowHigh = MinMax,
		Method1 = MinMax,
		Fill = MinMax,
		BestQuallity = MinMax,
		Outline = MinMax,
		AVG = Average,
		middle = Average,
		LineSegments = Average,
		Method2 = Average,
		Segment = Average,
		BestPerformance = Average,
		Fast = Average
	}
}
