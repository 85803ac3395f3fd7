using System;
using System.Linq;
using Velbebex.Common.Types.Drawing;
using Velbebex.GarraRio.Tests.Measurements;
using Velbebex.ViewModels.Masks;
using Xunit;

namespace Velbebex.GarraRio.Tests.Masks
{
    public class MasksTests : IDisposable
    {
        private readonly TempFolder _folder = new TempFolder();

        public void Dispose()
        {
            _folder.Dispose();
        }

        [Fact]
        public void AMaskMadeFromAWaveform_SavedAndLoaded_CountsTheWaveformsThatFailIt()
        {
            var controller = new DeviceController();
            var masks = new MasksViewModel(controller);
            var failed = 0;
            masks.MaskFailed += () => failed++;
            controller.ScopeModel.AddBuffer(TestWaveforms.Buffer(TestWaveforms.Sine(1000, 100, 1)));

            masks.Creator.Source = "A";
            masks.Creator.ValueMargin = 0.1;
            masks.Creator.GenerateCommand.Execute(null);
            var made = masks.Masks.Single();
            Assert.Equal((1, 0), (made.WaveformCount, made.FailureCount));

            masks.ExportCommand.Execute(_folder.File("masks.mask"));
            masks.Remove(made);
            masks.ImportCommand.Execute(_folder.File("masks.mask"));
            var loaded = masks.Masks.Single();
            Assert.Equal(made.Mask.Upper, loaded.Mask.Upper);
            Assert.Equal(made.Mask.Lower, loaded.Mask.Lower);
            Assert.Equal("A", loaded.Channel);

            // The same sine passes; 1.5 V rises above the mask and 0.5 V stays below its lower boundary.
            foreach (var amplitude in new[] { 1.0, 1.5, 0.5 })
                controller.ScopeModel.AddBuffer(TestWaveforms.Buffer(TestWaveforms.Sine(1000, 100, amplitude)));
            Assert.Equal((4, 2), (loaded.WaveformCount, loaded.FailureCount));
            Assert.Equal(2, failed);

            // The editor's graph draws the mask at the size the view asks for.
            masks.Graph.Size = new Size(40, 20);
            Assert.Equal(40 * 20 * 4, masks.Graph.Image.GetPixelData().Length);
            Assert.Contains(masks.Graph.Image.GetPixelData(), value => value != 0);
        }
    }
}
