/*
 * Drives the spectrum mode through the main window under test. It switches the capture mode, opens
 * the timebase panel for its SpectrumViewModel and feeds in a buffer of known sines. It then
 * checks the analysis result, the spectrum buffer the graph shows, and the pixel column of the
 * peak.
 */
using System;
using System.Linq;
using Velbebex.Common.Types.Drawing;
using Velbebex.GarraRio.Reactive.Enums;
using Velbebex.GarraRio.Tests.MainWindow;
using Velbebex.GarraRio.Tests.Measurements;
using Velbebex.ViewModels.Graph;
using Velbebex.ViewModels.OptionsPanel;
using Velbebex.ViewModels.Spectrum;
using Xunit;

namespace Velbebex.GarraRio.Tests.Spectrum
{
    public class SpectrumTests
    {
        [Fact]
        public void InTheSpectrumMode_TheTimebasePanelSetsTheSpectrum_AndTheGraphShowsIt()
        {
            using (var main = new MainWindowUnderTest())
            {
                main.ViewModel.ToolbarTray.CaptureMode.Select.Execute(CaptureMode.Spectrum);
                main.ViewModel.ToolbarTray.Timebase.ShowPanel.Execute(null);
                var spectrum = Assert.IsType<SpectrumViewModel>(Assert.IsType<TimebaseOptionsPanelViewModel>(main.ViewModel.OptionsPanel.Panel).SpectrumOptions);
                // Channel A's sine has a different period, so a peak at bin 64 shows that the
                // analysis follows B.
                spectrum.Channel = "B";
                spectrum.YAxisScale = SpectrumAxisScale.Linear;
                // B: 1 V at 62.5 kHz (16 samples a period), bin 64 of 512 bins of 976.5625 Hz.
                main.Model.AddBuffer(TestWaveforms.Buffer(TestWaveforms.Sine(1024, 8, 1), TestWaveforms.Sine(1024, 16, 1)));
                spectrum.BinCount = 512;

                var graph = main.ViewModel.MainViewportGrid.SelectedGraph;
                foreach (var window in spectrum.WindowFunctions)
                {
                    spectrum.WindowFunction = window;
                    // Every window function must keep the peak at bin 64, which is 64 × 976.5625
                    // Hz = 62500 Hz on the x axis. The linear height must stay at 0.707, the RMS
                    // of a 1 V sine.
                    Assert.Equal(64, spectrum.Result.PeakBin);
                    Assert.Equal(62500, graph.Buffer.TimeAt(64), 6);
                    Assert.Equal(1 / Math.Sqrt(2), graph.Buffer.Channels[0].Samples[64], 3);
                }

                // The buffer is 1024 samples of 1 µs each, since a 16 µs period is split into 16
                // samples.
                Assert.Equal(1.024e-3, spectrum.CollectionTime, 12);
                spectrum.YAxisScale = SpectrumAxisScale.Logarithmic;
                Assert.Equal("dBV", graph.Buffer.Channels[0].Unit);
                // 20·log10(0.707) ≈ −3.01 dBV.
                Assert.Equal(-3.01, graph.Buffer.Channels[0].Samples[64], 2);
                // A refused bin count throws and leaves 512 in place.
                Assert.Throws<ArgumentOutOfRangeException>(() => spectrum.BinCount = 500);
                Assert.Equal(512, spectrum.BinCount);

                // Back in the scope mode the graph shows the capture.
                main.ViewModel.ToolbarTray.CaptureMode.Select.Execute(CaptureMode.Scope);
                // Assert.Same checks that the graph gets back the model's own buffer instance.
                Assert.Same(main.Model.SelectedBuffer, graph.Buffer);
            }
        }

        [Fact]
        public void TheSpectrumsFrequencyAxis_IsDrawnOnTheScaleChosen_BetweenTheZoomsStartAndStop()
        {
            using (var main = new MainWindowUnderTest())
            {
                main.ViewModel.ToolbarTray.CaptureMode.Select.Execute(CaptureMode.Spectrum);
                main.ViewModel.ToolbarTray.Timebase.ShowPanel.Execute(null);
                var spectrum = (SpectrumViewModel)((TimebaseOptionsPanelViewModel)main.ViewModel.OptionsPanel.Panel).SpectrumOptions;
                spectrum.YAxisScale = SpectrumAxisScale.Linear;
                // A: 1 V at 62.5 kHz, its peak at the top of a graph 101 pixels across.
                main.Model.AddBuffer(TestWaveforms.Buffer(TestWaveforms.Sine(2048, 16, 1)));
                var graph = main.ViewModel.MainViewportGrid.SelectedGraph;
                graph.Size = new Size(101, 41);
                // Finds the single column of the top row that is drawn in channel A's colour.
                int PeakColumn() => Enumerable.Range(0, 101).Single(x => ((GraphImage)graph.Image).GetPixel(x, 0) == GraphRenderer.ChannelColour("A"));

                spectrum.ZoomStop = 625e3;
                // The linear axis runs from 0 to 625 kHz over columns 0 to 100; 62.5 kHz is a
                // tenth of that, so column 10.
                Assert.Equal(10, PeakColumn());
                // 625 Hz to 625 kHz, then 6.25 kHz to 625 kHz.
                spectrum.NumberOfDecades = 3;
                spectrum.XAxisScale = SpectrumAxisScale.Logarithmic;
                // 62500/625 = 100 is 2 of the 3 decades, so the peak is at 100 × 2/3 ≈ 67.
                Assert.Equal(67, PeakColumn());
                spectrum.ZoomStart = 6250;
                // Two decades are left, and 62.5 kHz sits one decade in, so column 50.
                Assert.Equal(50, PeakColumn());
            }
        }
    }
}
