/*
 * Declares a disposable exporter that picks the next valid filename and creates files for
 * time-domain data.
 */
using System;

namespace NoiseVibrationHarshness.Gui.TimeSignal
{
	public interface ITimeDomainDataExporter : IDisposable
	{
		string FileExtension { get; }

		void CreateFile(string filename);
		string GetNextValidFilename(string directory);
	}
}
