/*
 * Handler type of IVibrationAnalyserPlugin.SaveFile; the flag marks an automatic save with no user
 * input.
 */
namespace MelnoZa.Common
{
	public delegate void SaveFileEvent(bool automaticSaveNoUserInput);
}
