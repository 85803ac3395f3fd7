/*
 * Handler type of IVibrationAnalyserPlugin.OnShowDetails, taking no arguments.
 */
namespace MelnoZa.Common
{
	public delegate void ShowDetailsEvent();
}
