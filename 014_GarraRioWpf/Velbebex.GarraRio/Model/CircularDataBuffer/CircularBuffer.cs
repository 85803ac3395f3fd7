/*
 * Keeps the most recent buffers of a capture in a fixed array used as a ring: _first marks the
 * oldest slot and Count grows until the array is full. Once it is full, each Add overwrites the
 * oldest slot and advances _first. Callers always see logical indices, with 0 the oldest.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Velbebex.GarraRio.CircularDataBuffer
{
    /// <summary>
    /// The buffers of a capture, oldest first (index 0). Once <see cref="Capacity"/> buffers are held, each new
    /// buffer takes the place of the oldest.
    /// </summary>
    public sealed partial class CircularBuffer : IReadOnlyList<WaveformBuffer>
    {
        private readonly WaveformBuffer[] _items;
        private int _first;

        public CircularBuffer(int capacity)
        {
            // Zero or negative capacities are refused, so the % Capacity steps below never divide
            // by zero.
            if (capacity < 1)
                throw new ArgumentOutOfRangeException(nameof(capacity), capacity, "A capture holds at least one buffer.");
            _items = new WaveformBuffer[capacity];
        }

        public int Capacity => _items.Length;

        public int Count { get; private set; }

        public WaveformBuffer this[int index]
        {
            get
            {
                if (index < 0 || index >= Count)
                    throw new ArgumentOutOfRangeException(nameof(index), index, "The capture holds " + Count + " buffers.");
                // Turns a logical index into a slot. For example, with capacity 3 after adding A,
                // B, C and D, slot 0 holds D and _first is 1. Index 0 reads slot 1 (B) and index 2
                // reads slot (1+2)%3=0 (D).
                return _items[(_first + index) % Capacity];
            }
        }

        public void Add(WaveformBuffer buffer)
        {
            if (Count < Capacity)
            {
                _items[(_first + Count) % Capacity] = buffer;
                Count++;
            }
            else
            {
                // When the buffer is full, the slot of the oldest buffer is reused, and the next
                // slot becomes the oldest.
                _items[_first] = buffer;
                _first = (_first + 1) % Capacity;
            }
        }

        public IEnumerator<WaveformBuffer> GetEnumerator()
        {
            // Reads through the indexer, so the buffers come out oldest first.
            for (var i = 0; i < Count; i++)
                yield return this[i];
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
