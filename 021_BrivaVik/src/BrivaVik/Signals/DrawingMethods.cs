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
		Literal
	}
}
