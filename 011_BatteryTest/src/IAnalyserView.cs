/*
 * View the analyser drives as a window owner. It exposes index bounds, run-state and capture
 * notifications, messages, live voltage and current text, and signal plot updates or clearing.
 */
using System.Windows.Forms;
using MelnoZa.Common;
using BrivaVik.Signals;

#pragma warning disable CS1591, S1591

internal interface IAnalyserView : IWin32Window
{
	int StartIndex { get; }
	int EndIndex { get; }
	int MinIndex { get; }
	int MaxIndex { get; }
	void RunningChanged(bool running, bool trigger);
	void ClearResult();
	void CaptureComplete();
	void OnMessage(object sender, MessageEventArgs e);
	void SetRealtimeValues(string vBat, string iBat);
	void UpdateSignalView(Signal1 vBat, Signal1 iBat, Signal1[] vIGN);
	void ClearSignalView();
}
