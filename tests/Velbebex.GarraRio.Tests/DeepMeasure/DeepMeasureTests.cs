/*
 * Turns on deep measure for channel B of a generated two-channel capture. It checks the per-cycle
 * table, the table's limiting to the graph's time rulers, and the reopening of the panel from the
 * properties sheet.
 */
using System.Linq;
using Velbebex.GarraRio.Tests.MainWindow;
using Velbebex.GarraRio.Tests.Measurements;
using Velbebex.ViewModels.DeepMeasure;
using Velbebex.ViewModels.MoreTools.ToolsPanel;
using Velbebex.ViewModels.OptionsPanel;
using Velbebex.ViewModels.Rulers;
using Xunit;

namespace Velbebex.GarraRio.Tests.DeepMeasure
{
    public class DeepMeasureTests
    {
        [Fact]
        public void DeepMeasure_TablesEachCycleOfTheCapture_OrThoseBetweenTheGraphsTimeRulers()
        {
            using (var main = new MainWindowUnderTest())
            {
                var window = main.ViewModel;
                window.ToolsPanel.Tools.OfType<DeepMeasureToolsPanelViewModel>().Single().PressButton.Execute(null);
                var deepMeasure = Assert.IsType<DeepMeasureViewModel>(window.OptionsPanel.Panel.Options);
                deepMeasure.Channel = "B";
                // B: 10 kHz between 0 and 2 V, rising through 1 V at 5, 105 ... 905 µs.
                main.Model.AddBuffer(TestWaveforms.Buffer(TestWaveforms.Sine(1000, 50, 1), TestWaveforms.Trapezoid(1000, 100, 2)));
                // Nothing is measured and nothing is listed in the properties sheet until the tool
                // is enabled.
                Assert.Empty(deepMeasure.Cycles);
                Assert.Empty(window.PropertiesSheet.DeepMeasureProperties.Items);

                deepMeasure.Enabled = true;
                // Rising edges from 5 to 905 µs in 100 µs steps make ten edges and so nine whole
                // cycles. The third cycle starts at the third edge, 205 µs.
                Assert.Equal(9, deepMeasure.Cycles.Count);
                var third = deepMeasure.Cycles[2];
                Assert.Equal(3, third.Number);
                Assert.Equal(205e-6, third.StartTime, 12);
                Assert.Equal(100e-6, third.CycleTime, 12);
                Assert.Equal(10e3, third.Frequency, 6);
                Assert.Equal(50, third.DutyCycle, 9);
                Assert.Equal(8e-6, third.RiseTime, 12);
                Assert.Equal(8e-6, third.FallTime, 12);
                Assert.Equal((2.0, 0.0), (third.Maximum, third.Minimum));

                // The graph's time rulers bound the cycles listed.
                window.MainViewportGrid.SelectedGraph.Rulers.Set(RulerKind.Time, null, 300e-6, 0);
                // With a time ruler at 300 µs, the cycle starting at 205 µs would end at 305 µs,
                // beyond it, so only the cycles starting at 5 and 105 µs remain.
                deepMeasure.BetweenTimeRulers = true;
                Assert.Equal(new[] { 5e-6, 105e-6 }, deepMeasure.Cycles.Select(cycle => System.Math.Round(cycle.StartTime, 12)));

                // Its entry in the properties sheet opens its panel again.
                window.OptionsPanel.Close.Execute(null);
                // The panel was closed first, so ShowPanel must reopen it with the same
                // DeepMeasureViewModel rather than a new one.
                Assert.IsType<DeepMeasureGroupViewModel>(Assert.Single(window.PropertiesSheet.DeepMeasureProperties.Items)).ShowPanel.Execute(null);
                Assert.Same(deepMeasure, Assert.IsType<DeepMeasureOptionsPanelViewModel>(window.OptionsPanel.Panel).Options);
            }
        }
    }
}
