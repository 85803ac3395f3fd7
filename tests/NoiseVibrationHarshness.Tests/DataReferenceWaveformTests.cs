using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using BrivaVik.Ranges;
using BrivaVik.Signals;
using NoiseVibrationHarshness.AnalyserUnit;
using NoiseVibrationHarshness.Gui.FrequencyTracker.Controls.FFTLineGraph;
using Xunit;

namespace NoiseVibrationHarshness.Tests
{
    /// <summary>
    /// Reference waveforms on the FFT graph: the current spectrum is kept under a name the user gives, drawn
    /// beside the live one and listed in the Reference Waveforms menu, from where it can be hidden.
    /// </summary>
    public class DataReferenceWaveformTests
    {
        private static IEnumerable<Control> All(Control parent) =>
            parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));

        [Fact]
        public void SpectrumKeptAsAReferenceIsNamedAndListed()
        {
            var manager = DataExportTests.Record(out var settings, out var channel, out var tach);
            var spectrum = new SignalF(Enumerable.Range(0, 512).Select(i => i == 100 ? 1f : 0.01f).ToArray()) { ScaleX = 0.5 };
            spectrum.Invalidate();
            var results = new VibrationAnalyserChannelResults(new List<SpectrumResultSet> { new SpectrumResultSet(spectrum, 3000, 30, 3) },
                settings.ChannelConfig.GetChannelIndex(channel), new NoiseVibrationHarshness.Vibrations.VibrationController(), tach,
                new RangeD(0, 1), settings);

            var graph = new FftLineGraph { AllowVirtualChannels = true };
            var menu = graph.CreateReferenceWaveformsMenuItem();
            // The user names the reference in the input box and clicks OK.
            var timer = new Timer { Interval = 200 };
            timer.Tick += (o, e) =>
            {
                var box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && f.Modal && All(f).OfType<TextBox>().Any());
                if (box == null) return;
                timer.Stop();
                All(box).OfType<TextBox>().Single().Text = "Before repair";
                All(box).OfType<Button>().Single(b => b.DialogResult == DialogResult.OK).PerformClick();
            };
            timer.Start();
            graph.CreateReference(results, "3000 rpm", 1.0);
            timer.Dispose();

            var item = (ToolStripButton)menu.DropDownItems.Cast<ToolStripItem>().Last();
            Assert.Equal("Before repair", item.Text);
            Assert.True(item.Checked);
            // Remove All is offered once a reference exists.
            Assert.True(menu.DropDownItems[1].Enabled);
        }
    }
}
