/*
 * Hands out audio players: each property read builds a new one, either a working player or a
 * silent one that plays nothing.
 */
using MelnoZa.Common.Interfaces;

namespace MelnoZa.Common.Audio
{
    /// <summary>
    /// Creates audio players.
    /// </summary>
    public class NAudioManager : INAudioManager
    {
        public INAudio CreateInstance
        {
            get { return new NAudio(); }
        }

        public INAudio CreateNullInstance
        {
            get { return new NullNAudio(); }
        }
    }
}
