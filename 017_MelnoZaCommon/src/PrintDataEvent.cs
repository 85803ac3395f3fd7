/*
 * Handler type of IVibrationAnalyserPlugin.OnPrintData, taking no arguments.
 */
namespace MelnoZa.Common
{
	public delegate void PrintDataEvent();
}
