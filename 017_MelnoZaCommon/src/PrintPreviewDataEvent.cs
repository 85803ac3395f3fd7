/*
 * Handler type of IVibrationAnalyserPlugin.OnPrintPreviewData, taking no arguments.
 */
namespace MelnoZa.Common
{
	public delegate void PrintPreviewDataEvent();
}
