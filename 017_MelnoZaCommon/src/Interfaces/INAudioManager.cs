/*
 * Provides a real INAudio and a null INAudio, each through a property.
 */
namespace MelnoZa.Common.Interfaces
{
    public interface INAudioManager
    {
        INAudio CreateInstance { get; }
        INAudio CreateNullInstance { get; }
    }
}
