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
		// The name SignalD uses for the sine wave.
		Sinusoid = SineWave,
	}
}
