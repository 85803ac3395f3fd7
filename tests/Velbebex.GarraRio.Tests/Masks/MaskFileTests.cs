/*
 * Checks that Mask.Load refuses text that is not a whole saved mask. It also checks that
 * Mask.Fails judges a buffer only over the samples the mask spans, and only on the mask's own
 * channel. Masks are built with Mask.FromWaveform from TestWaveforms data and saved to or loaded
 * from in-memory text.
 */
using System.IO;
using Velbebex.Common.Exceptions;
using Velbebex.GarraRio.Masks;
using Velbebex.GarraRio.Tests.Measurements;
using Xunit;

namespace Velbebex.GarraRio.Tests.Masks
{
    public class MaskFileTests
    {
        [Fact]
        public void AFileThatIsNoMask_OrEndsInsideABoundary_IsRefused()
        {
            Assert.Throws<DamagedOrCorruptFileException>(() => Mask.Load(new StringReader("GarraRio .pssx 1\n")));
            var mask = Mask.FromWaveform("m", TestWaveforms.Buffer(TestWaveforms.Sine(10, 5, 1)), "A", 0, 0.1);
            var text = new StringWriter();
            mask.Save(text);
            // Searching back from the next-to-last character finds where the last line starts, so
            // the cut drops that line and the text ends partway through the mask.
            var cut = text.ToString().Substring(0, text.ToString().LastIndexOf('\n', text.ToString().Length - 2));
            Assert.Throws<DamagedOrCorruptFileException>(() => Mask.Load(new StringReader(cut)));
        }

        [Fact]
        public void AWaveformFailsOnlyWithinTheMasksTimeSpan_AndABufferWithoutItsChannelPasses()
        {
            // A mask 0.1 V either side of a sine over its first 10 µs, a wider capture that leaves it only after.
            var mask = Mask.FromWaveform("m", TestWaveforms.Buffer(TestWaveforms.Sine(10, 20, 1)), "A", 0, 0.1);
            var longer = TestWaveforms.Sine(40, 20, 1);
            for (var i = 10; i < 40; i++)
                longer[i] = 5;
            Assert.False(mask.Fails(TestWaveforms.Buffer(longer)));
            longer[9] = 5;
            Assert.True(mask.Fails(TestWaveforms.Buffer(longer)));
            mask.Channel = "B";
            Assert.False(mask.Fails(TestWaveforms.Buffer(longer)));
        }
    }
}
