/*
 * Declares access to the shared signal history, the current playback selection, and scrolling the
 * data to a time and duration.
 */
using NoiseVibrationHarshness.Gui.FrequencyTrackerBasic;
using NoiseVibrationHarshness.SignalHistory;
using NorleFen;

namespace NoiseVibrationHarshness
{
	public interface IInterfaceManager
	{
		ISignalHistory SignalHistory { get; set; }

		SignalHistoryPlaybackEventArgs CurrentSelection { get; }

		void ScrollData(double time, double duration);
	}
}
