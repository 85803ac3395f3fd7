using System;
using Velbebex.GarraRio.CircularDataBuffer;

namespace Velbebex.GarraRio
{
    /// <summary>
    /// What follows the captures: measurements, masks, maths channels, the spectrum and the actions on events.
    /// </summary>
    public sealed partial class ScopeModel
    {
        /// <summary>
        /// Raised when a buffer captured on the device has joined the capture shown (<see cref="Waveform"/>).
        /// </summary>
        public event Action<WaveformBuffer> BufferAdded;
    }
}
