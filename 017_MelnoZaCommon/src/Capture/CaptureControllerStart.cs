using System.Threading;
using Velbebex.Common;
using Velbebex;

namespace MelnoZa.Common.Capture
{
    /// <summary>
    /// This class allows the control of the Capture controller thread
    /// </summary>
    public class CaptureControllerStart
    {
        /// <summary>
        /// the capture controller thread
        /// </summary>
        private volatile Thread _captureControllerThread;
        /// <summary>
        /// the capture controller
        /// </summary>
        private readonly CaptureController _captureController;
        private const string CaptureControllerThreadName = "Capture Controller Thread";

        /// <summary>
        /// Creates a an instance of the CaptureControllerStart class
        /// </summary>
        /// <param name="captureController">the capture control to be controlled</param>
        public CaptureControllerStart(CaptureController captureController)
        {
            Tracer.WriteLine(System.Diagnostics.TraceLevel.Info, $"CylinderBalance::CaptureControllerStart CaptureControllerStart", true);
            _captureController = captureController;
        }

        /// <summary>
        /// Gets if the CaptureController is running.
        /// </summary>
        public bool Running => _captureControllerThread?.IsAlive == true;

        /// <summary>
        /// Starts the capture controller if there is an associated converter and if it is not already running
        /// </summary>
        /// <exception cref="ConverterNotFoundException">if there is not protrayal converter</exception>
        public void Start()
        {
            Tracer.WriteLine(System.Diagnostics.TraceLevel.Info, $"CylinderBalance::CaptureControllerStart::Start()", true);
            if (!_captureController.CheckConverter)
            {
                throw new ConverterNotFoundException();
            }

            if (!Running)
            {
                // A fresh thread is created only when the previous one has ended, so calling Start
                // again while it runs is a no-op.
                // Background is set before start so this thread does not keep the process alive
                // once the foreground threads exit.
                _captureControllerThread = new Thread(_captureController.Run) { Name = CaptureControllerThreadName, IsBackground = true };
                _captureControllerThread.Start();
                // Spins until the new thread has left the unstarted state, so Running reflects
                // the thread as soon as Start returns.
                while ((_captureControllerThread.ThreadState & ThreadState.Unstarted) != 0)
                {
                    //Wait for thread to create
                    Thread.Sleep(0);
                }

            }
        }

        /// <summary>
        /// Joins the capture controller thread
        /// </summary>
        public void Join()
        {
            // Blocks the caller until the controller's Run method returns, for example after
            // EndThread clears the loop flag.
            _captureControllerThread.Join();
        }

        /// <summary>
        /// Interrupts the capture controller thread
        /// </summary>
        public void Interrupt()
        {
            // Wakes the thread out of a sleep, wait or join by raising ThreadInterruptedException
            // inside it.
            _captureControllerThread.Interrupt();
        }
    }
}
