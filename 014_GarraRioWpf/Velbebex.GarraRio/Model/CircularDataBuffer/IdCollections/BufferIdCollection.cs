using System.Collections.Generic;
using System.Linq;

namespace Velbebex.GarraRio.CircularDataBuffer.IdCollections
{
    /// <summary>
    /// The buffers of a capture that a save asks for, by id: a buffer's index in the capture's buffers,
    /// 0 the oldest.
    /// </summary>
    public sealed class BufferIdCollection
    {
        private readonly CircularBuffer _buffers;

        public BufferIdCollection(IEnumerable<int> ids, CircularBuffer buffers)
        {
            Ids = ids.ToList();
            _buffers = buffers;
        }

        public IReadOnlyList<int> Ids { get; }

        /// <summary>
        /// The buffers in the order of their ids; an id the capture does not hold throws.
        /// </summary>
        public IReadOnlyList<WaveformBuffer> GetBuffers()
        {
            return Ids.Select(id => _buffers[id]).ToList();
        }
    }
}
