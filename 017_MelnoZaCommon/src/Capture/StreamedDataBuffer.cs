/*
 * Keeps one copy of streamed signal data that a writer appends to and a reader copies from, with
 * every access under one lock so writes and reads never interleave. The first Write sizes the
 * store from the constructor's size; Reset drops it so the next Write starts afresh.
 */
using BrivaVik.Signals;

namespace MelnoZa.Common.Capture
{
    public class StreamedDataBuffer<T> where T : Signal1
    {
        /// <summary>
        /// The size of the buffer.
        /// </summary>
        private readonly int _size;

        /// <summary>
        /// The actual data in a buffer.
        /// </summary>
        private T _signal;

        /// <summary>
        /// object to lock on
        /// </summary>
        private readonly object _sync = new object();

        /// <summary>
        /// Constructs the _buffer.
        /// </summary>
        public StreamedDataBuffer(int size)
        {
            _size = size;
        }

        public void Write(T signal)
        {
            lock (_sync)
            {
                // The first write clones an empty signal of the fixed size from the incoming one
                // and zeroes its start and length before writing.
                if (_signal == null)
                {
                    _signal = (T)(signal).CloneEmpty(_size);
                    _signal.Start = 0;
                    _signal.Length = 0;
                    _signal.WriteC(signal.Data);
                }
                else
                {
                    _signal.WriteC(signal.Data);
                    _signal.UnwrapC();
                }
            }
        }

        public void Reset()
        {
            lock (_sync)
            {
                _signal = default(T);
            }
        }

        public T GetLatestData()
        {
            lock (_sync)
            {
                // Null until the first write and after Reset; otherwise a clone whose length is
                // set from the store.
                if (_signal != null)
                {
                    T signal = (T)_signal.Clone();
                    signal.Length = _signal.Length;

                    return signal;
                }
                return default(T);
            }
        }
    }
}
