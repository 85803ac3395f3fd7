using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Velbebex.Common;
using BrivaVik.Ranges;
using BrivaVik.Signals;

namespace MelnoZa.Common.Capture
{
    /// <summary>
    /// Class that defines a collection of time loops that is dynamically created based on the number of channels that is required.
    /// </summary>
    public class TimeSignalLoops
    {
        /// <summary>
        /// A private class that manages when a signal is taken,<br/>
        /// it keeps track of the signal and time.
        /// </summary>
        private class timeSignalLoop
        {
            /// <summary>
            /// Store length in seconds, turned into a sample capacity on the first append.
            /// </summary>
            private readonly double _timeToStore;
            private SignalS _tsl;

            /// <summary>
            /// Creates a new instance of the private class.
            /// </summary>
            /// <param name="time">The time to store</param>
            public timeSignalLoop(double time)
            {
                _timeToStore = time;
            }

            /// <summary>
            /// Gets the collection of signals
            /// <seealso cref="TSL"/>
            /// </summary>
            public SignalS TSL
            {
                get { return _tsl; }
                private set { _tsl = value; }
            }

            /// <summary>
            /// Returns true or false if the signal loop has had any signals in it.
            /// </summary>
            public bool Loaded
            {
                get { return TSL != null; }
            }

            /// <summary>
            /// Method to load the signal into a new instance of this object.
            /// </summary>
            /// <param name="br">The binary reader that contains the signals to load</param>
            /// <returns>A new instance of the signal with the loaded information</returns>
            public static timeSignalLoop Load(BinaryReader br)
            {
                timeSignalLoop timeLoop;
                double timeToStore = br.ReadDouble();
                Signal newSignal = Signal.LoadOne(br);
                timeLoop = new timeSignalLoop(timeToStore) {TSL = (SignalS)newSignal};
                return timeLoop;
            }

            /// <summary>
            /// Adds a signal to the internal signals above with the appropriate amount of time.
            /// </summary>
            /// <param name="signal">The signal to add</param>
            public void Append(Signal signal)
            {
                SignalS signalS = SignalS.Convert(signal);
                if (TSL == null)
                {
                    // Capacity is store time divided by the sample interval; for example 60 s at
                    // ScaleX 0.001 gives 60000 samples, truncated to an int.
                    double newSignalLength = ((1.0 / signalS.ScaleX) * _timeToStore);
                    TSL = (SignalS)signalS.CloneEmpty((int)newSignalLength);
                    TSL.Start = 0;
                    TSL.Length = 0;
                    TSL.WriteC(signalS.Data);
                }
                else
                {
                    TSL.WriteC(signalS.Data);
                    // Keeps the cyclic buffer in time order after each write, so index 0 is the
                    // oldest sample.
                    TSL.UnwrapC();
                }
            }

            /// <summary>
            /// Method to write the finished TSL (Cycic TSL) to the BinaryWriter.
            /// </summary>
            /// <param name="bw">The binary writer to save the signal loop too.</param>
            public void Save(BinaryWriter bw)
            {
                bw.Write(_timeToStore);
                // A loop that has had nothing appended is written as an empty signal.
                if (TSL == null)
                {
                    new SignalS().Save(bw);
                    return;
                }
                // Unwrap first so the saved data is in time order, then truncate to the range that
                // actually holds data.
                TSL.UnwrapC();
                var realRange = TSL.RangeX;
                // Sets Length to the full capacity before truncating, so the truncation works over
                // the whole buffer.
                TSL.Length = TSL.Data.Length;
                TSL.Truncate(realRange);

                TSL.Invalidate();
                TSL.Save(bw);
            }

            /// <summary>
            /// Conviennce mathod to set the TSL to null.
            /// </summary>
            public void Reset()
            {
                _tsl = null;
            }           
        }

        private readonly List<timeSignalLoop> _listOfHistoryLoops;
        private readonly List<timeSignalLoop> _listOfTimeLoops;
        private readonly int _activeChannels;

        /// <summary>
        /// Creates a new instance of a <see cref="TimeSignalLoops"/> with the appropriate amount of channels, time and
        /// history time.
        /// 
        /// Uses the private constructor.
        /// </summary>
        /// <param name="numberOfChannel">The number of channels to store</param>
        /// <param name="time">The time to store</param>
        /// <param name="historyTime">The history time to store</param>
        public TimeSignalLoops(int numberOfChannel, double time, double historyTime)
            : this(numberOfChannel)
        {
            for (int i = 0; i < numberOfChannel; i++)
            {
                _listOfTimeLoops.Add(new timeSignalLoop(time));
                _listOfHistoryLoops.Add(new timeSignalLoop(historyTime));
            }
        }

        /// <summary>
        /// Creates a new instance of a <see cref="TimeSignalLoops"/>
        /// </summary>
        /// <param name="noChan">The number of channels</param>
        private TimeSignalLoops(int noChan)
        {
            // Sets the channel count without creating any loops; callers fill the lists.
            _activeChannels = noChan;
            _listOfTimeLoops = new List<timeSignalLoop>(noChan);
            _listOfHistoryLoops = new List<timeSignalLoop>(noChan);
        }

        /// <summary>
        /// Property to get the number of channels.
        /// </summary>
        public int ActiveChannels
        {
            get { return _activeChannels; }
        }

        /// <summary>
        /// A method to load a Tsl file with a machanism to correct when there is an error.
        /// </summary>
        /// <param name="br">The binary reader that has the streams that has the information to load</param>
        /// <returns>A new intance of a <see cref="TimeSignalLoops"/> that contains the info that was stored to be loaded.</returns>
        public static TimeSignalLoops Load(BinaryReader br)
        {
            int numberOfChannels = br.ReadInt32();
            TimeSignalLoops timeSignalLoops = new TimeSignalLoops(numberOfChannels);
            // A channel that hits the end of the stream stays null, so a short file loads with
            // missing channels instead of throwing.
            timeSignalLoop[] tempTsls = new timeSignalLoop[numberOfChannels];
            for (int i = 0; i < numberOfChannels; i++)
            {
                try
                {
                    tempTsls[i] = timeSignalLoop.Load(br);
                }
                catch (EndOfStreamException)
                {
                    Tracer.WriteLine(TraceLevel.Info,  "Error Loading file, corrected", true);
                }
            }
            // Only history loops are restored; the time loop list stays empty, so indexing a
            // loaded object throws while Reset returns early.
            timeSignalLoops._listOfHistoryLoops.AddRange(tempTsls);
            return timeSignalLoops;
        }

        /// <summary>
        /// A way to convnineiently reset all channels.
        /// </summary>
        public void Reset()
        {
            // Guards objects built by Load, which have no time loops.
            if (_listOfTimeLoops.Count == 0)
            {
                return;
            }
            for (int i = 0; i < ActiveChannels; i++)
            {
                _listOfTimeLoops[i].Reset();
                _listOfHistoryLoops[i].Reset();
            }
        }

        /// <summary>
        /// A way to convinenelty request the time loop signal of a channel
        /// </summary>
        /// <param name="channel">The channel required</param>
        /// <returns>The requested signal</returns>
        public SignalS this[int channel]
        {
            // Null for a channel that has received no data yet.
            get { return _listOfTimeLoops[channel].TSL; }
        }
       
        /// <summary>
        /// Append a signal to a channel
        /// </summary>
        /// <param name="channel">The channel to append the signal too.</param>
        /// <param name="signal">The signal to append.</param>
        public void Append(int channel, Signal signal)
        {
            _listOfTimeLoops[channel].Append(signal);
            // Each signal goes to both the display window and the longer history.
            _listOfHistoryLoops[channel].Append(signal);
        }
 
        /// <summary>
        /// A way to get the history on a particular channel.
        /// </summary>
        /// <param name="channel">The channel to get the history of.</param>
        /// <returns>The signals for the particular channel.</returns>
        public SignalS History(int channel)
        {
            return _listOfHistoryLoops[channel].TSL;
        }

        /// <summary>
        /// Method to save the Signal Loops object.
        /// </summary>
        /// <param name="bw">The binary to save the signal loops onto.</param>
        public void Save(BinaryWriter bw)
        {
            bw.Write(ActiveChannels);
            // Only history is saved, and Load reads it back into history.
            foreach (timeSignalLoop t in _listOfHistoryLoops)
            {
                t.Save(bw);
            }
        }

        /// <summary>
        /// A way to verify all channels have signals in them.
        /// </summary>
        /// <returns>True if all channels have signals in them, false otherwise.</returns>
        public bool CheckSignals()
        {
            for (int i = 0; i < ActiveChannels; i++)
            {
                // False as soon as any channel has no data yet.
                if (!_listOfTimeLoops[i].Loaded)
                {
                    return false;
                }
            }
            return true;
        }
    }
}
