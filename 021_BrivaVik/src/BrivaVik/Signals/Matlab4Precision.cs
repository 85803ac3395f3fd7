namespace BrivaVik.Signals
{
	/// <summary> The precision digit (P) of a Matlab 4 matrix type code MOPT. </summary>
	public enum Matlab4Precision
	{
		Double = 0,
		Single = 1,
		Signed32 = 2,
		Signed16 = 3,
		Unsigned16 = 4,
		Unsigned8 = 5
	}
}
