/*
 * Handler type of IVibrationAnalyserPlugin.OnLoadFile; it takes no arguments and returns nothing.
 */
namespace MelnoZa.Common
{
	public delegate void LoadFileEvent();
}
