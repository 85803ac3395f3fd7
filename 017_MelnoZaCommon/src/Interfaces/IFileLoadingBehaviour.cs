/*
 * Loading settings: fewer-than-three-channel handling, tach channel freeing and an optional
 * analyser frequency limit.
 */
namespace MelnoZa.Common.Interfaces
{
    public interface IFileLoadingBehaviour
    {
        ILessThan3ChannelBehaviour LessThan3ChannelBehaviour { get; }
        bool CanFreeUpTachChannel { get; set; }
        int? AnalyserFrequencyLimit { get; set; }
    }
}
