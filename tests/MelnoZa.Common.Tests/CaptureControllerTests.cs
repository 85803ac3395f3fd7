/*
 * Runs CaptureController in block mode with a converter that numbers each block it returns. The
 * test checks that blocks reach the history callback in read order, that Stop ends delivery and
 * signals WaitHandle, and that the capture thread ends. The order is: start the thread through
 * CaptureControllerStart, start capturing, stop, wait for the handle, then EndThread and Join.
 */
using System.Collections.Generic;
using System.Threading;
using BrivaVik.Signals;
using MelnoZa.Common.Capture;
using Velbebex.Devices;
using Xunit;

namespace MelnoZa.Common.Tests
{
    public class CaptureControllerTests
    {
        /// <summary>
        /// 015's test converter giving a numbered block on each read (the scope stand-in's GetData
        /// needs the volt unit, a hidden value in this source).
        /// </summary>
        private sealed class BlockConverter : Mock4000A
        {
            /// <summary>
            /// Read and written only inside GetData.
            /// </summary>
            private int reads;

            /// <summary>
            /// ++reads runs first, so every element of a block equals its number: the first block
            /// is 1, 1, 1.
            /// </summary>
            public override Signal[] GetData() => new Signal[] { new SignalD(new double[] { ++reads, reads, reads }) };

            public override void Start() { }

            public override void Stop() { }
        }

        [Fact]
        public void BlockMode_DeliversEachBlockToTheCallback_UntilStopped()
        {
            var blocks = new List<Signal[]>();
            var controller = new CaptureController(1.0) { Converter = new BlockConverter(), CurrentCaptureMode = CaptureController.CaptureMode.Block };
            var stopped = new AutoResetEvent(false);
            controller.WaitHandle = stopped;
            // The callback runs on the capture thread, so it shares the list with the test thread
            // under a lock.
            controller.SetSignalHistoryUpdateCallBack(signals => { lock (blocks) blocks.Add(signals); });
            var start = new CaptureControllerStart(controller);
            start.Start();

            controller.Start();
            // Waits up to five seconds for three blocks; on timeout the count assertion below
            // fails.
            SpinWait.SpinUntil(() => { lock (blocks) return blocks.Count >= 3; }, 5000);
            controller.Stop();

            Assert.True(stopped.WaitOne(5000), "a stop completes and signals the wait handle");
            Assert.True(controller.Stopped);
            int count;
            lock (blocks)
            {
                count = blocks.Count;
                Assert.True(count >= 3);
                for (int i = 0; i < count; i++)
                    Assert.Equal(i + 1, ((SignalD)blocks[i][0]).Data[0]);
            }
            // After 50 ms the count must be unchanged, so no block arrives after the stop.
            Thread.Sleep(50);
            lock (blocks)
                Assert.Equal(count, blocks.Count);

            // Ends the capture thread and joins it so it does not outlive the test.
            controller.EndThread();
            start.Join();
        }
    }
}
