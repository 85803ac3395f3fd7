using System;
using System.Diagnostics;
using System.Threading;
using Velbebex.Common;

namespace MelnoZa.Common.Capture
{
    public partial class CaptureController
    {
        /// <summary>
        /// The capture thread's loop, started by <see cref="CaptureControllerStart"/> and ended by
        /// <see cref="EndThread"/>. While stopped it waits for <see cref="Start"/>; while running it
        /// reads the converter in the <see cref="CurrentCaptureMode"/> and then sleeps the update
        /// interval; a requested stop is completed here, after the read in progress, and signals
        /// the wait handle.
        /// </summary>
        public void Run()
        {
            Tracer.WriteLine(TraceLevel.Info, "CaptureController::Run() started", true);
            try
            {
                while (_continueLoop)
                {
                    if (_operatingState == OperatingMode.Stopped)
                    {
                        // The timeout lets EndThread end a thread that is never started again.
                        _moreDataRequired.WaitOne(100);
                        continue;
                    }

                    if (_operatingState == OperatingMode.Stopping)
                    {
                        lock (_lockingObject)
                        {
                            // A Start made since Stop keeps the controller running.
                            if (_operatingState == OperatingMode.Stopping)
                            {
                                SetDeviceState(OperatingMode.Stopped);
                                SetWaitHandle();
                            }
                        }
                        continue;
                    }

                    switch (CurrentCaptureMode)
                    {
                        case CaptureMode.Block:
                            ProcessBlock();
                            break;
                        case CaptureMode.Streaming:
                            ProcessStreaming();
                            break;
                        case CaptureMode.BlockCaptureStart:
                            ProcessStreamingWithUpdates();
                            break;
                    }

                    Thread.Sleep(_updateInterval > 0 ? _updateInterval : DefaultUpdateInterval);
                }
            }
            catch (ThreadInterruptedException)
            {
                // CaptureControllerStart.Interrupt ends the thread out of its wait or sleep.
            }
            Tracer.WriteLine(TraceLevel.Info, "CaptureController::Run() ended", true);
        }
    }
}
