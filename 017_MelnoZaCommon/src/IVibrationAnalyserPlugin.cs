/*
 * Contract between a vibration analyser plugin and its host: the plugin raises events for saving,
 * loading, printing, previewing, showing details and interface status, pulls the last directory
 * through a Func event, and exposes the VIN and capture start.
 */
using System;

namespace MelnoZa.Common
{
	public interface IVibrationAnalyserPlugin
	{
		event SaveFileEvent SaveFile;

		event LoadFileEvent OnLoadFile;

		event PrintDataEvent OnPrintData;

		event PrintPreviewDataEvent OnPrintPreviewData;

		event ShowDetailsEvent OnShowDetails;

		event Func<string> LastDirectory;

        event EventHandler<VehicleCommunicationInterfaceStatusEventArgs> VehicleCommunicationInterfaceStatusChanged;

		string Vin { get; }

		bool HasVin { get; }

        bool RecordedDataOriginatedWithAFileLoadOperation { get; }

        bool UseAcquiredVin(string enteredVin);

		void SaveCompleted();

		void StartCapture();
	}
}
