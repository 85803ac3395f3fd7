namespace BrivaVik.Signals
{
	/// <summary>
	/// Basic waveform shapes that can be produced as standard signals.
	/// </summary>
	public enum StandardSignalTypes
	{
		SineWave,
		TriangularWave,
		SquareWave,
	}
}
