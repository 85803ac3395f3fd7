/*
 * Enumerates, one after another, every filter produced by a list of FlowControlFilterRange
 * objects. Reset asks each range for a fresh enumerator. MoveNext drains them in order, disposing
 * each one as it runs out and moving to the next, and EnumerationIsComplete turns true once the
 * last is exhausted. After Dispose, Reset and MoveNext throw ObjectDisposedException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JsonSerializable = Velbebex.Automotive.AdvancedConfiguration.Iso15765.JsonSerializable;

namespace Velbebex.Automotive.AdvancedConfiguration.Iso15765
{
    public class FlowControlFilterEnumerator : IEnumerator<AcceptedMessagesFilter>
    {
        private bool _disposed;
        private IEnumerator<AcceptedMessagesFilter>[] _enumerators;
        private int _index;
        private IList<FlowControlFilterRange> _source;
        private bool _enumerationIsComplete;
        private AcceptedMessagesFilter _current;

        public FlowControlFilterEnumerator(IEnumerable<FlowControlFilterRange> source)
        {
            // Copies the ranges into a list, so later changes to the caller's sequence do not
            // alter what is enumerated.
            _source = new List<FlowControlFilterRange>(source);
            Reset();
        }

        public bool EnumerationIsComplete
        {
            get { return _enumerationIsComplete; }
            private set { _enumerationIsComplete = value; }
        }

        public AcceptedMessagesFilter Current
        {
            get { return _current; }
            private set { _current = value; }
        }

        object System.Collections.IEnumerator.Current
        {
            get { return this.Current; }
        }

        public void Dispose()
        {
            Dispose(true);
            // Take yourself off the Finalization queue 
            // to prevent finalization code for this object
            // from executing a second time.
            GC.SuppressFinalize(this);
        }

        public void Reset()
        {
            if (_disposed)
                throw new System.ObjectDisposedException(nameof(FlowControlFilterEnumerator));

            this.EnumerationIsComplete = false;
            // Each range's GetEnumerator returns a new enumerator that parses its address strings
            // anew, so enumeration restarts from the first filter.
            _enumerators = _source.Select(range => range.GetEnumerator()).ToArray();
            _index = 0;
        }

        public bool MoveNext()
        {
            if (_disposed)
                throw new System.ObjectDisposedException(nameof(FlowControlFilterEnumerator));

            // Ranges that yield nothing are passed over in this loop, and with no ranges the first
            // call returns false at once. Once _index passes the end, every later call returns
            // false and Current keeps the last filter.
            while (_index < _enumerators.Length)
            {
                var current = _enumerators[_index];
                if (current.MoveNext())
                {
                    this.Current = current.Current;
                    return true;
                }
                current.Dispose();
                _index++;
            }
            this.EnumerationIsComplete = true;
            return false;
        }

        /// <summary>
        /// Each entry is cleared before it is disposed, and the _disposed flag makes further calls
        /// do nothing. With disposing false, only the flag is set.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!this._disposed)
            {
                if (disposing)
                {
                    this._source = null;
                    if (_enumerators != null)
                    {
                        for (int i = 0; i < _enumerators.Length; i++)
                        {
                            var enumerator = _enumerators[i];
                            if (enumerator != null)
                            {
                                _enumerators[i] = null;
                                enumerator.Dispose();
                            }
                        }
                        _enumerators = null;
                    }
                }

                _disposed = true;
            }
        }
    }
}
