/*
 * Declares the callback that receives an all-channel results set together with its analyser
 * request.
 */
using NoiseVibrationHarshness.AnalyserUnit;

namespace NoiseVibrationHarshness.Gui.FrequencyTracker.Controls
{
	public delegate void DataResultDelegate(VibrationAnalyserAllChannelResults resultsSet, VibrationAnalyser.Request request);
}
