namespace BrivaVik.Signals
{
	/// <summary> The machine digit (M) of a Matlab 4 matrix type code MOPT: the number format. </summary>
	public enum Matlab4Machine
	{
		IeeeLittleEndian = 0,
		IeeeBigEndian = 1,
		VaxD = 2,
		VaxG = 3,
		Cray = 4
	}
}
