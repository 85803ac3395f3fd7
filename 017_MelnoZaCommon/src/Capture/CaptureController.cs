using System;
using System.Diagnostics;
using System.Threading;
using Velbebex;
using Velbebex.Common;
using Velbebex.Devices;
using BrivaVik.Signals;
using Signal = BrivaVik.Signals.Signal;

namespace MelnoZa.Common.Capture
{
    /// <summary>
    /// This class is a general Capture Controller for a GarraRio.<br/>
    /// It takes information from the scope hardware and transfers it into readable data.<b/>
    /// The current mode of the <see cref="CaptureController"/> can be changed with the <see cref="CurrentCaptureMode"/> 
    /// property. The mode can be:
    /// <see cref="CaptureMode.Block"/>
    /// <see cref="CaptureMode.Streaming"/>
    /// <see cref="CaptureMode.None"/>
    /// <b/>
    /// If in block mode it will call the delegate defined in the <see cref="SetSignalHistoryUpdateCallBack"/> method
    /// if the streaming mode is active the streaming update delagate will be called.
    /// </summary>
    public partial class CaptureController
    {
        /// <summary>
        /// The capture modes available with the <see cref="CaptureController"/>
        /// </summary>
        public enum CaptureMode
        {
            /// <summary>
            /// The capture controller will read the GarraRio in its entirety when the <see cref="TimeSignalLoops"/>
            /// are complete.
            /// </summary>
            Block,
            /// <summary>
            /// The capture controller will update the streaming delegate as the data is received
            /// from the GarraRio
            /// </summary>
            Streaming,
            /// <summary>
            /// The capture will do nothing.
            /// </summary>
            None,
            /// <summary>
            /// The capture controller streams into the <see cref="TimeSignalLoops"/>, raising
            /// <see cref="BlockModeUpdateEvent"/> as the data arrives and <see cref="BufferingComplete"/>
            /// once the capture time is filled.
            /// </summary>
            BlockCaptureStart,
            /// <summary>
            /// The newest block of data is read each time, as in <see cref="Block"/>.
            /// </summary>
            LatestData = Block
        }

        /// <summary>
        /// The possible operational states of the <see cref="CaptureController"/> 
        /// </summary>
        internal enum OperatingMode
        {
            /// <summary>
            /// Signifies the <see cref="CaptureController"/> will (after the next cycle) collect data from the GarraRio.
            /// </summary>
            Running,
            /// <summary>
            /// Signifies that the <see cref="CaptureController"/> after the next operation will halt capturing data 
            /// from the GarraRio.
            /// </summary>
            Stopped,
            /// <summary>
            /// Signifies that the <see cref="CaptureController"/> is about to stop looking at data from the Converter.
            /// </summary>
            Stopping
        };

        /// <summary>
        /// Delegate that is defined when <see cref="CaptureController"/> is in block mode.<br/>
        /// Update on the signals peaking on the <see cref="CaptureController"/> will be passed down with the colleciton
        /// of <see cref="Signal"/> objects.
        /// </summary>
        public delegate void DataCaptureComplete(Signal[] signals);

        /// <summary>
        /// Instances are created per controller, so two controllers never block each other.
        /// </summary>
        private readonly object _hresultLock = new object();
        private readonly object _lockingObject = new object();
        /// <summary>
        /// An auto reset event releases one waiting pass and then resets, so each Start permits one
        /// resumed read.
        /// </summary>
        private readonly EventWaitHandle _moreDataRequired = new AutoResetEvent(false);

        /// <summary>
        /// Event for when data is updated.
        /// <seealso cref="BufferingComplete"/>
        /// </summary>
        public event EventHandler BlockModeUpdateEvent;       
        /// <summary>
        /// Event for when the buffering is complete and ready for reading.
        /// <seealso cref="BlockModeUpdateEvent"/>
        /// </summary>
        public event EventHandler BufferingComplete;
        /// <summary>
        /// Event for when the converter is disconnected.
        /// </summary>
        public event EventHandler DeviceDisconnected;

        /// <summary>
        /// Volatile so that EndThread on another thread is seen by the capture loop without a lock.
        /// </summary>
        private volatile bool _continueLoop;
        private IConverter _converter;
        /// <summary>
        /// The delegate for when the capture controller is in block mode, defines what will happen after the scope equipment gets data
        /// into buffers and fills the input loops.
        /// </summary>
        private DataCaptureComplete _dataSectionComplete;
        /// <summary>
        /// Defining the required time to be able to view on a screen sized window
        /// </summary>
        private double _displayTime;
        /// <summary>
        /// Delegate that defines what the software should do when streaming a section of data.<br/>
        /// Exceptions: Should not be called when in <see cref="CaptureMode.Block"/>
        /// </summary>
        private DataCaptureComplete _streamedDataSectionComplete;
        private int _updateInterval;
        /// <summary>
        /// Operating state of the <see cref="CaptureController"/>
        /// </summary>
        private volatile OperatingMode _operatingState = OperatingMode.Stopped;
        private EventWaitHandle _ew;
        private TimeSignalLoops _timeSignalLoops;
        /// <summary>
        /// Seconds of history kept per channel alongside the display window.
        /// </summary>
        private const double HistoryLength = 60.0;
        private const int DefaultUpdateInterval = 1;
        private volatile CaptureMode _captureMode = CaptureMode.None;
        private readonly int _numberOfChannels;

        /// <summary>
        /// Creates a signle channel Capture Controller with a specific required time
        /// </summary>
        /// <param name="requiredTime">The required time</param>
        public CaptureController(double requiredTime)
            : this(1, requiredTime)
        { }

        /// <summary>
        /// Creates a multy channel Capture Controller with a specific number of channels.<br/>
        /// Requred time, is the specifiecd amount of time.
        /// </summary>
        /// <param name="noChan">The specific number of channels</param>
        /// <param name="requiredTime">The specific requied time</param>
        private CaptureController(int noChan, double requiredTime)
        {
            _numberOfChannels = noChan;
            _displayTime = requiredTime;
            // The loops depend on the channel count and display time, so both must be set first.
            CreateLoops();
        }

        /// <summary>
        /// Gets if the capture controller is stopped.
        /// </summary>
        public bool Stopped => _operatingState == OperatingMode.Stopped;

        /// <summary>
        /// Gets if the capture controller is stopping.
        /// </summary>
        public bool Stopping => _operatingState == OperatingMode.Stopping;

        /// <summary>
        /// Sets the scope that will record the data to be analysed
        /// </summary>
        public IConverter Converter
        {
            set
            {
                // Assigning a converter also re-arms the capture loop that EndThread would have
                // ended.
                _continueLoop = true;
                _converter = value;
            }
        }

        /// <summary>
        /// Checks to see if the <see cref="CaptureController"/> has a GarraRio & associated converter.
        /// </summary>
        public bool CheckConverter => _converter != null;
 
        /// <summary>
        /// The update interval for the time axis.
        /// Try not to use this property
        /// </summary>
        public int UpdateInterval
        {
            set { _updateInterval = value; }
        }
     
        /// <summary>
        /// Property that stores all the signals being captured in a Time Loop
        /// </summary>
        public TimeSignalLoops TimeSignalLoop
        {
            get { return _timeSignalLoops; }
            private set { _timeSignalLoops = value; }
        }

        /// <summary>
        /// Property that represents the current capture mode of the Capture Controller, can be:
        /// <see cref="CaptureMode.Block"/>, <see cref="CaptureMode.Streaming"/> and <see cref="CaptureMode.None"/>
        /// Default mode is set to None.
        /// </summary>
        public CaptureMode CurrentCaptureMode
        {
            get { return _captureMode; }
            set { _captureMode = value; }
        }

        /// <summary>
        /// Method that sets up the required number of loops given the specified number of channels to use
        /// </summary>
        private void CreateLoops()
        {
            TimeSignalLoop = new TimeSignalLoops(NumberOfChannels, CaptureTime, HistoryLength);
        }

        /// <summary>
        /// Sets a new delegate, that will be called in <see cref="CaptureMode.Block"/> mode when the loops are complete.
        /// </summary>
        /// <param name="dataSectionComplete">The <see cref="DataCaptureComplete"/> that will occur when the loop is complete.</param>
        public void SetSignalHistoryUpdateCallBack(DataCaptureComplete dataSectionComplete)
        {
            _dataSectionComplete = dataSectionComplete;
        }

        /// <summary>
        /// Sets a new delegate, that will be called in <see cref="CaptureMode.Streaming"/> mode when the loops are complete.
        /// </summary>
        /// <param name="dataSectionComplete">The <see cref="DataCaptureComplete"/> that will occur when the loop is complete.</param>
        public void SetStreamingSignalHistoryUpdateCallBack(DataCaptureComplete dataSectionComplete)
        {
            _streamedDataSectionComplete = dataSectionComplete;
        }

        /// <summary>
        /// This method will reset all the <see cref="TimeSignalLoop"/> and <see cref="CaptureController"/>'s waithandles.
        /// </summary>
        public void Reset()
        {
            // Clears the old loops and then replaces them, so references taken earlier from
            // TimeSignalLoop go stale.
            TimeSignalLoop.Reset();
            CreateLoops();
        }

        /// <summary>
        /// Defines the required capture time
        /// </summary>
        public double CaptureTime
        {
            get { return _displayTime; }
            set
            {
                _displayTime = value;
                // Changing the capture time rebuilds the loops because their capacity comes from
                // this time; the data captured so far is lost.
                Reset();
            }
        }

        /// <summary>
        /// Sets the wait handle signalled by <see cref="SetWaitHandle"/>.
        /// </summary>
        public EventWaitHandle WaitHandle { set { _ew = value; } }

        /// <summary>
        /// Method to start capturing data on the scope.
        /// </summary>
        public void Start()
        {
            lock (_lockingObject)
            {
                // Running is entered only from stopped or stopping; a second Start while running
                // neither logs nor signals.
                if (Stopping || Stopped)
                {
                    Tracer.WriteLine(TraceLevel.Info,"CaptureController::Started", true);
                    SetDeviceState(CaptureController.OperatingMode.Running);
                    _moreDataRequired.Set();

                }
            }
        }

        /// <summary>
        /// Method to stop capturing data on the scope.
        /// </summary>
        public void Stop()
        {
            lock (_lockingObject)
            {
                Tracer.WriteLine(TraceLevel.Info,"CaptureController::Stop() called", true);
                // Stop only requests stopping; the Stopped state is set elsewhere, once the
                // current operation has ended.
                if (_operatingState != OperatingMode.Stopped)
                    SetDeviceState(OperatingMode.Stopping);
            }
        }
    
        /// <summary>
        /// Method to run in streaming mode, will store the data in the streaming delegate.
        /// </summary>
        public void StreamingScreen()
        {
            // Hands data on only once the window holds almost the full capture time; the 0.01
            // margin absorbs rounding, so a 2.0 window is ready at more than 1.99.
            if(TimeSignalLoop[0].RangeX.Length > CaptureTime - 0.01)
            {
                // The sender is a boxed bool, not this controller, so handlers must not cast it to
                // CaptureController.
                BufferingComplete?.Invoke(true, null);
                Signal[] signals = new Signal[NumberOfChannels];
                for (int i = 0; i < NumberOfChannels; i++)
                {
                    // The live loop signals are passed, not copies, so the callback must not keep
                    // them across later appends.
                    signals[i] = TimeSignalLoop[i];
                }
                // Throws when no streaming callback has been set.
                this._streamedDataSectionComplete(signals);
            }           
        }

        /// <summary>
        /// Stops the data capture thread cleanly
        /// </summary>
        public void EndThread()
        {
            Tracer.WriteLine(TraceLevel.Info,"End Thread Called", true);
            _continueLoop = false;
        }

        /// <summary>
        /// Method to find out if the Signal Loop is active or not,
        /// basically check all the channel to see if they are in range and active.
        /// </summary>
        /// <returns>If the loop is active not</returns>
        public bool IsTimeSignalLoopActive()
        {
            // Every pass makes the same all channels check, so the result equals a single
            // CheckSignals call, and false when there are no channels.
            int length = TimeSignalLoop.ActiveChannels;
            for (int i = 0; i < length; i++)
            {
                if (TimeSignalLoop.CheckSignals())
                {
                    return true;
                }
            }
            return false;
        }
        public int NumberOfChannels
        {
            get { return _numberOfChannels; }
        }

        public void SetWaitHandle()
        {
            // Does nothing when no wait handle has been assigned.
            _ew?.Set();
        }

        /// <summary>
        /// Reads a block of data from the converter and passes it to the block mode delegate.
        /// </summary>
        private void ProcessBlock()
        {
            try
            {
                if (_converter != null)
                {
                    BlockModeUpdateEvent?.Invoke(this, null);
                    // With the device disconnected the block is skipped without stopping or
                    // restarting the converter.
                    if (_converter.State == DeviceStates.Disconnected)
                    {
                        return;
                    }
                    // The converter is stopped while data is read and restarted afterwards, so a
                    // block is not read while it is still being filled.
                    _converter.Stop();
                    Signal[] signals = _converter.GetData();
                    if (signals != null)
                    {
                        // Throws when no block callback has been set; a null data set skips the
                        // callback and the converter is still restarted.
                        _dataSectionComplete(signals);
                    }
                    _converter.Start();
                }
            }
            catch (ConverterDisconnectedException)
            {
                CloseDisconnectedConverter();
            }
        }

        /// <summary>
        /// Reads streamed data from the converter into the time loops, raising the update event for each channel.
        /// </summary>
        private void ProcessStreamingWithUpdates()
        {
            try
            {
                if (_converter != null)
                {
                    Signal[] signals = _converter.GetData();
                    if (signals == null)
                    {
                        return;
                    }
                    for (int i = 0; i < NumberOfChannels; i++)
                    {
                        // The update event fires once per channel, not once per read.
                        BlockModeUpdateEvent?.Invoke(this, null);
                        // Assumes the converter returns at least NumberOfChannels signals.
                        TimeSignalLoop.Append(i, signals[i]);
                    }
                    StreamingScreen();
                }
            }
            catch (ConverterDisconnectedException)
            {
                CloseDisconnectedConverter();
            }
        }

        /// <summary>
        /// Reads streamed data from the converter into the time loops.
        /// </summary>
        private void ProcessStreaming()
        {
            try
            {
                if (_converter != null)
                {
                    Signal[] signals = _converter.GetData();
                    if (signals == null)
                    {
                        return;
                    }
                    for (int i = 0; i < NumberOfChannels; i++)
                    {
                        TimeSignalLoop.Append(i, signals[i]);
                    }
                    StreamingScreen();
                }
            }
            catch (ConverterDisconnectedException)
            {
                CloseDisconnectedConverter();
            }
        }

        /// <summary>
        /// Stops capturing and closes the converter after it has been disconnected.
        /// </summary>
        private void CloseDisconnectedConverter()
        {
            // Stop is requested before the converter is closed and cleared, so CheckConverter is
            // false afterwards and a new converter must be assigned.
            Stop();
            if (_converter != null)
            {
                _converter.Close();
                _converter = null;
            }
            DeviceDisconnected?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Sets the operating state of the <see cref="CaptureController"/>.
        /// </summary>
        /// <param name="mode">The new operating state</param>
        private void SetDeviceState(OperatingMode mode)
        {
            Tracer.WriteLine(TraceLevel.Info, "CaptureControl::SetDeviceState == " + mode.ToString(), true);
            _operatingState = mode;
        }
    }
}
