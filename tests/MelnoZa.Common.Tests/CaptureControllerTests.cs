/*
 * Checks two parts of capture: that block mode hands each block the converter gives to the history
 * callback in order and stops delivering once stopped, and that TimeSignalLoops.Save writes a
 * channel with nothing appended yet as an empty signal. The block test drives a CaptureController
 * with a converter that numbers its reads. A stop signals the controller's wait handle. The
 * controller's thread is ended and joined only after the checks.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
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
            /// Counts GetData calls, so block n carries the value n; the ordering check below
            /// relies on this.
            /// </summary>
            private int reads;

            /// <summary>
            /// The operands are evaluated left to right, so all three samples hold the count after
            /// the increment.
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
            // The test waits on this handle to know the stop has completed.
            controller.WaitHandle = stopped;
            controller.SetSignalHistoryUpdateCallBack(signals => { lock (blocks) blocks.Add(signals); });
            var start = new CaptureControllerStart(controller);
            // Started before the controller, then joined only after EndThread at the end of the
            // test.
            start.Start();

            controller.Start();
            // SpinUntil gives up after 5 s without throwing; the count assertion below then fails
            // instead.
            SpinWait.SpinUntil(() => { lock (blocks) return blocks.Count >= 3; }, 5000);
            controller.Stop();

            Assert.True(stopped.WaitOne(5000), "a stop completes and signals the wait handle");
            Assert.True(controller.Stopped);
            int count;
            lock (blocks)
            {
                count = blocks.Count;
                Assert.True(count >= 3);
                // Block i must hold i + 1, which shows no block was lost, repeated or reordered.
                for (int i = 0; i < count; i++)
                    Assert.Equal(i + 1, ((SignalD)blocks[i][0]).Data[0]);
            }
            // After a further 50 ms the count must be unchanged, so no block arrives after Stop.
            Thread.Sleep(50);
            lock (blocks)
                Assert.Equal(count, blocks.Count);

            controller.EndThread();
            start.Join();
        }

        [Fact]
        public void TimeSignalLoops_SaveWhileAChannelHasNoDataYet_WritesItAsAnEmptySignal()
        {
            // Two channels, but only channel 0 gets data below, so channel 1 is still empty when
            // saved.
            var loops = new TimeSignalLoops(2, 1.0, 2.0);
            loops.Append(0, new SignalS(4, 0.1, 1.0, new short[] { 1, 2, 3, 4 }));
            var stream = new MemoryStream();
            loops.Save(new BinaryWriter(stream));

            var emptyLoop = new MemoryStream();
            var writer = new BinaryWriter(emptyLoop);
            writer.Write(2.0);
            new SignalS().Save(writer);
            byte[] saved = stream.ToArray();
            // The expected tail is the 2.0 passed to the constructor followed by an empty SignalS,
            // as Save should write the data-less channel.
            Assert.Equal(emptyLoop.ToArray(), saved.Skip(saved.Length - (int)emptyLoop.Length));
        }
    }
}
