using System;
using System.Linq;
using System.Reactive.Concurrency;
using Velbebex.Common.Types.Drawing;
using Velbebex.GarraRio.Reactive.SaveLoad;
using Velbebex.Helpers.Files;
using Velbebex.ViewModels.Graph;
using Velbebex.ViewModels.WaveformNavigator;
using Xunit;

namespace Velbebex.GarraRio.Tests.ScopeDisplay
{
    [Collection("Scope stand-in")]
    public class WaveformNavigatorTests
    {
        [Fact]
        public void TheNavigator_StepsThroughTheBuffersOfACaptureOnTheStandIn_AndOfTheSameCaptureLoadedFromAFile()
        {
            using (var folder = new TempFolder())
            {
                var path = folder.File("navigator.pssx");
                using (var scope = new ScopeStandIn())
                {
                    var controller = new DeviceController();
                    var model = controller.ScopeModel;
                    ScopeStandIn.SetUp(model);
                    // At most three buffers are kept, so the fourth capture drops the oldest.
                    model.Timebase.BufferCount = 3;
                    controller.Connect(scope.Device);
                    using (var navigator = new ThumbnailViewerViewModel(model, ImmediateScheduler.Instance))
                    using (var graph = new GraphViewModel(model, ImmediateScheduler.Instance))
                    {
                        for (var i = 0; i < 2; i++)
                            controller.Capture(TimeSpan.FromSeconds(5));
                        Assert.Equal(new[] { "1 of 2", "2 of 2" }, navigator.Buffers.Select(t => t.BufferTitle));
                        // After each capture, the newest buffer is the one selected.
                        Assert.Equal(new[] { false, true }, navigator.Buffers.Select(t => t.IsSelected));

                        navigator.Buffers[0].Select.Execute(null);
                        Assert.Equal(0, model.SelectedBufferIndex);
                        Assert.Same(model.Waveform.Buffers[0], graph.Buffer);
                        Assert.Equal(new[] { true, false }, navigator.Buffers.Select(t => t.IsSelected));

                        // Two more buffers: the oldest gives way, and each thumbnail takes the buffer now at its place.
                        var second = model.Waveform.Buffers[1];
                        controller.Capture(TimeSpan.FromSeconds(5));
                        controller.Capture(TimeSpan.FromSeconds(5));
                        Assert.Equal(3, navigator.TotalBufferNumber);
                        Assert.Same(second, navigator.Buffers[0].Buffer);

                        // A thumbnail draws its buffer's channels at the size its view asks for.
                        navigator.Buffers[2].Size = new Size(60, 40);
                        Assert.Equal((60, 40), (navigator.Buffers[2].Image.Width, navigator.Buffers[2].Image.Height));
                        Assert.True(MadeCaptures.PixelsOf(navigator.Buffers[2].Image, "A") > 20);

                        // The file holds the three buffers kept.
                        controller.Reactive.Saver.Save(path, new FileSaveOptions { FileType = GarraRioFileType.Pssx });
                    }
                }

                var loaded = new DeviceController();
                using (var navigator = new ThumbnailViewerViewModel(loaded.ScopeModel, ImmediateScheduler.Instance))
                {
                    var fileType = GarraRioFileType.NoType;
                    // LoadFile returns true on success and sets fileType through ref.
                    Assert.True(loaded.Reactive.Loader.LoadFile(LoadFileSettings.CreateFromProgress(path, true), ref fileType, false));
                    Assert.Equal(new[] { "1 of 3", "2 of 3", "3 of 3" }, navigator.Buffers.Select(t => t.BufferTitle));
                    // Loaded, the navigator selects the last buffer, as it does after a capture.
                    Assert.True(navigator.Buffers[2].IsSelected);
                    navigator.Buffers[1].Select.Execute(null);
                    Assert.Same(loaded.ScopeModel.Waveform.Buffers[1], loaded.ScopeModel.SelectedBuffer);
                }
            }
        }
    }
}
