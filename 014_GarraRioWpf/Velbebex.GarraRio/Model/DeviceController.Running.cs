using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using Velbebex.Common;

namespace Velbebex.GarraRio
{
    /// <summary>
    /// Run and stop: the scope captures buffer after buffer into the capture shown until it is stopped.
    /// </summary>
    public sealed partial class DeviceController
    {
        private readonly object _runSync = new object();
        private CancellationTokenSource _run;
        private Task _runTask;

        /// <summary>Raised when the scope starts or stops running, on the thread that made the change.</summary>
        public event EventHandler RunningChanged;

        /// <summary>True from <see cref="Run"/> until <see cref="Stop"/> or a capture that fails.</summary>
        public bool IsRunning { get; private set; }

        /// <summary>
        /// Starts capturing with the scope's settings, each buffer shown as it comes; nothing happens when the
        /// scope is running already. A capture that fails stops the run (the model's state says Error).
        /// </summary>
        public void Run()
        {
            lock (_runSync)
            {
                if (IsRunning)
                    return;
                if (Device == null)
                    throw new InvalidOperationException("No scope device is connected.");
                var run = _run = new CancellationTokenSource();
                SetRunning(true);
                _runTask = Task.Run(() => RunLoop(run.Token));
            }
        }

        /// <summary>
        /// Stops the run and waits for the capture under way, so no buffer comes after it returns.
        /// </summary>
        public void Stop()
        {
            Task runTask;
            lock (_runSync)
            {
                _run?.Cancel();
                runTask = _runTask;
            }

            if (runTask != null && Task.CurrentId != runTask.Id)
                runTask.Wait();
        }

        private void RunLoop(CancellationToken token)
        {
            try
            {
                while (!token.IsCancellationRequested)
                {
                    // Long enough for a whole buffer, the wait for the trigger and the driver.
                    var timebase = ScopeModel.Timebase;
                    var timeout = TimeSpan.FromSeconds(timebase.SampleCount / timebase.SampleRate + ScopeModel.Trigger.AutoTrigger + 5);
                    Capture(timeout);
                    ScopeModel.SelectedBufferIndex = ScopeModel.BufferCount - 1;
                }
            }
            catch (Exception error)
            {
                Tracer.WriteException(TraceLevel.Error, "GarraRio: the run stopped, as a capture failed.", error);
            }
            finally
            {
                lock (_runSync)
                {
                    _runTask = null;
                    SetRunning(false);
                }
            }
        }

        private void SetRunning(bool running)
        {
            IsRunning = running;
            RunningChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
