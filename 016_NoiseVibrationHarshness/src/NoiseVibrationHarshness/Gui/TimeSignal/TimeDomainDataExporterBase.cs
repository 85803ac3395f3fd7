namespace NoiseVibrationHarshness.Gui.TimeSignal
{
	using System;
	using System.IO;
	using System.Linq;
	using SignalHistory;
	using BrivaVik.Signals;
	using VibrationSettings;

	/// <summary>
	/// Base class for time domain data export.
	/// Exporter is designed to be created where needed and then disposed of.
	/// Inheritors are supposed to override Dispose method to release resources if needed.
	/// </summary>
	public abstract class TimeDomainDataExporterBase : ITimeDomainDataExporter, IDisposable
	{
		private readonly IInterfaceManager _interfaceManager;
		private readonly IVibrationSettings _vibrationSettings;

		/// <summary>
		/// <para>Constructor of the base class.</para>
		/// </summary>
		/// <param name="interfaceManager">Interface manager hosting a signal history.</param>
		/// <param name="vibrationSettings">Vibration settings needed for calibrations and sample rate.</param>
		protected TimeDomainDataExporterBase(IInterfaceManager interfaceManager, IVibrationSettings vibrationSettings)
		{
			_interfaceManager = interfaceManager;
			_vibrationSettings = vibrationSettings;
		}

		protected IInterfaceManager InterfaceManager => _interfaceManager;
		protected IVibrationSettings VibrationSettings => _vibrationSettings;

		/// <summary>
		/// Tries numbers from 1 upward and returns the first name not in the list, e.g. with 001
		/// and 002 taken it returns 003. Only exact name matches count, so names from other days
		/// never collide.
		/// </summary>
		public static string GetNextValidFilename(string[] currentFilenames, string fileExtension)
		{
			var fileNumber = 1;
			string filename;
			do
			{
				filename = GetFilename(fileNumber++, fileExtension);
			} while (currentFilenames.Contains(filename));

			return filename;
		}

		public static string GetFilename(int i, string fileExtension)
		{
			// Produces names such as yyMMdd_Export_007.csv; the number is padded to three digits
			// and widens past 999.
			return $"{GetSaveDateString()}_Export_{i:000}.{fileExtension}";
		}

		public static string GetSaveDateString()
		{
			// Uses local time, so the date part follows the machine's clock and time zone.
			var now = DateTime.Now;
			return now.ToString("yyMMdd");
		}

		/// <summary>
		/// Clamps the requested times to the signal's own span before converting them to indexes,
		/// so the indexes stay inside the sample array even when the selection reaches past either
		/// end.
		/// </summary>
		public static StartAndEndIndexes GetSignalStartAndEndIndexes(Signal signal, double startTime, double endTime)
		{
			//start and end indexes on times
			var sigStartTime = signal.ConvertX(0);

			if (sigStartTime > startTime)
				startTime = sigStartTime;

			var sigEndTime = signal.ConvertX(signal.Length - 1);
			if (sigEndTime < endTime)
				endTime = sigEndTime;

			//now get the selection
			var endIndex = signal.ConvertX(endTime);
			var startIndex = signal.ConvertX(startTime);

			return new StartAndEndIndexes(startIndex, endIndex);
		}

		public string GetNextValidFilename(string directory)
		{
			string[] currentFilenames = Array.Empty<string>();
			if (Directory.Exists(directory))
			{
				// Only file names in the top level with this exporter's extension are compared; a
				// missing directory counts as empty.
				currentFilenames = Directory.GetFiles(directory, $"*.{FileExtension}", SearchOption.TopDirectoryOnly)
					.Select(Path.GetFileName)
					.ToArray();
			}
			return GetNextValidFilename(currentFilenames, FileExtension);
		}

		public abstract string FileExtension { get; }

		public abstract void CreateFile(string filename);

		public virtual void Dispose()
		{
		}
	}
}
