/*
 * Checks the measurements tool: measurements added from their panel, the grid of lozenges that
 * shows them, statistics over captures, failure limits, channel edits, the CSV log and the grid's
 * reset. Captures are trapezoids from TestWaveforms added directly to main.Model, and each one is
 * measured as it arrives. The log goes to a file in the test's own TempFolder, picked through
 * main.Dialogs, and is read back at the end.
 */
using System;
using System.IO;
using System.Linq;
using Velbebex.GarraRio.Tests.Dialogs;
using Velbebex.GarraRio.Tests.MainWindow;
using Velbebex.Measurements;
using Velbebex.ViewModels.Dialogs.File;
using Velbebex.ViewModels.Measurements;
using Velbebex.ViewModels.MoreTools.ToolsPanel;
using Velbebex.ViewModels.Viewports.UtilityViewports.Measurements;
using Xunit;

namespace Velbebex.GarraRio.Tests.Measurements
{
    public class MeasurementsTests : IDisposable
    {
        /// <summary>Values equal to nine significant figures.</summary>
        private sealed class Tolerance : System.Collections.Generic.IEqualityComparer<double>
        {
            /// <summary>
            /// The comparison is relative: the difference may be up to 1e-9 of the larger
            /// magnitude, so 10e3 and 10e3 + 5e-6 count as equal, while against 0 only an exact 0
            /// passes.
            /// </summary>
            public bool Equals(double x, double y) => Math.Abs(x - y) <= 1e-9 * Math.Max(Math.Abs(x), Math.Abs(y));

            /// <summary>
            /// A constant hash puts every value in one bucket, so Equals alone decides; a hash
            /// taken from the value would separate values this comparer calls equal.
            /// </summary>
            public int GetHashCode(double value) => 0;
        }

        private readonly TempFolder _folder = new TempFolder();

        public void Dispose()
        {
            _folder.Dispose();
        }

        [Fact]
        public void MeasurementsAddedFromTheirPanel_ShowInTheirGrid_AndFollowTheCaptures_WithStatisticsLimitsAndALog()
        {
            using (var main = new MainWindowUnderTest())
            {
                main.Dialogs.User = DialogServiceStandIn.Picks(_folder.File("measurements.csv"));
                main.ViewModel.ToolsPanel.Tools.OfType<MeasurementsToolsPanelViewModel>().Single().PressButton.Execute(null);
                var measurements = Assert.IsType<MeasurementsViewModel>(main.ViewModel.OptionsPanel.Panel.Options);
                var failures = 0;
                measurements.LimitFailed += () => failures++;
                // Finds the one measurement of a type offered across all groups; Single fails if
                // it is offered twice or not at all.
                MeasurementAddViewModel Offered(MeasurementType type) => measurements.Groups.SelectMany(group => group.Measurements).Single(m => m.Type == type);
                Offered(MeasurementType.Frequency).AddMeasurementCommand.Execute(null);
                Offered(MeasurementType.PeakToPeak).AddMeasurementCommand.Execute(null);
                Offered(MeasurementType.RiseTime).AddMeasurementCommand.Execute(null);

                // The first measurement added shows the measurements' grid in a view of its own.
                var lozenges = Assert.Single(main.ViewModel.MainViewportGrid.Members.OfType<MeasurementsMemberHeaderViewModel>()).Grid.AllLozenges;
                // Lozenges keep the order in which they were added: frequency, peak to peak, then
                // rise time at index 2.
                var frequency = lozenges[0];
                var peakToPeak = lozenges[1];
                Assert.True(frequency.ShouldAutoPop);
                // No capture has arrived yet, so the lozenge shows no value.
                Assert.Equal(MeasurementLozengeViewModel.NoValueText, frequency.ValueText);
                measurements.Logging.ChooseFilePath.Execute(null);
                Assert.IsType<MeasurementsLoggingFilePathDialogViewModel>(Assert.Single(main.Dialogs.Shown));
                measurements.Logging.CaptureLimitEnabled = true;
                measurements.Logging.CaptureLimit = 2;
                // At most two captures are logged, after which logging turns itself off.
                measurements.Logging.Enabled = true;

                // A: 10 kHz (100 samples a period), 2 V, 4 V and 2 V peak to peak; B: 5 kHz.
                foreach (var high in new[] { 2.0, 4.0, 2.0 })
                    main.Model.AddBuffer(TestWaveforms.Buffer(TestWaveforms.Trapezoid(1000, 100, high), TestWaveforms.Trapezoid(1000, 200, 1)));

                // At 100 samples a period, 10 kHz means one sample every microsecond.
                Assert.Equal(10e3, frequency.Statistics.Value, 6);
                Assert.Equal("10.00 kHz", frequency.ValueText);
                Assert.Equal(8e-6, lozenges[2].Statistics.Value, 9);
                Assert.Equal(3, peakToPeak.Statistics.Count);
                Assert.Equal(2, peakToPeak.Statistics.Minimum, 9);
                Assert.Equal(4, peakToPeak.Statistics.Maximum, 9);
                // Captures of 2, 4 and 2 V give a minimum of 2, a maximum of 4 and an average of 8
                // / 3, about 2.667.
                Assert.Equal(8 / 3.0, peakToPeak.Statistics.Average, 9);
                Assert.Equal(0, failures);

                // Failure limits: 2 V fails an upper limit of 1.5 V at once and on the next capture.
                peakToPeak.EditSettings.FailureLimits.Upper.Limit = 1.5;
                peakToPeak.EditSettings.FailureLimits.Upper.Enabled = true;
                // The style changes as soon as the limit is enabled, because the latest value is 2
                // V.
                Assert.Equal(MeasurementLozengeStyle.AboveUpperLimit, peakToPeak.Style);
                main.Model.AddBuffer(TestWaveforms.Buffer(TestWaveforms.Trapezoid(1000, 100, 2), TestWaveforms.Trapezoid(1000, 200, 1)));
                // One LimitFailed event is raised in all, across the limit change and the capture
                // after it.
                Assert.Equal(1, failures);

                // Edit: the frequency moves to B; remove the peak to peak.
                frequency.EditSettings.ChannelChoices.Single(choice => choice.Value == "B").Select.Execute(null);
                // There are four channel choices with B second, and selecting B deselects A.
                Assert.Equal(new[] { false, true, false, false }, frequency.EditSettings.ChannelChoices.Select(choice => choice.IsSelected));
                // No capture is added here: the frequency is measured again on the buffer already
                // shown.
                Assert.Equal(5e3, frequency.Statistics.Value, 6);
                peakToPeak.RemoveCommand.Execute(null);
                Assert.DoesNotContain(peakToPeak, lozenges);

                // The log, in the file chosen, took the first two captures and stopped.
                Assert.False(measurements.Logging.Enabled);
                var lines = File.ReadAllLines(_folder.File("measurements.csv"));
                Assert.Equal(3, lines.Length);
                // The header columns follow the order the measurements were added, each named by
                // type, channel and unit.
                Assert.Equal("Time,Frequency A (Hz),PeakToPeak A (V),RiseTime A (s)", lines[0]);
                // Skip(1) drops the time column, and the row holds the second capture, the 4 V
                // one.
                var second = lines[2].Split(',').Skip(1).Select(value => double.Parse(value, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
                Assert.Equal(new[] { 10e3, 4, 8e-6 }, second, new Tolerance());
            }
        }

        [Fact]
        public void TheGridsResetButton_StartsEveryMeasurementsStatisticsAgainFromTheLatestCapture()
        {
            using (var main = new MainWindowUnderTest())
            {
                main.ViewModel.ToolsPanel.Tools.OfType<MeasurementsToolsPanelViewModel>().Single().PressButton.Execute(null);
                var measurements = Assert.IsType<MeasurementsViewModel>(main.ViewModel.OptionsPanel.Panel.Options);
                foreach (var type in new[] { MeasurementType.PeakToPeak, MeasurementType.Maximum })
                    measurements.Groups.SelectMany(group => group.Measurements).Single(m => m.Type == type).AddMeasurementCommand.Execute(null);
                foreach (var high in new[] { 2.0, 4.0, 3.0 })
                    main.Model.AddBuffer(TestWaveforms.Buffer(TestWaveforms.Trapezoid(1000, 100, high)));

                var grid = Assert.Single(main.ViewModel.MainViewportGrid.Members.OfType<MeasurementsMemberHeaderViewModel>()).Grid;
                // Reset runs on the grid, so it restarts the statistics of every lozenge in it at
                // once.
                grid.ResetAllMeasurementStatistics.Execute(null);
                main.Model.AddBuffer(TestWaveforms.Buffer(TestWaveforms.Trapezoid(1000, 100, 1)));

                // Only the capture shown at the reset (3 V) and the one after it (1 V) count.
                Assert.All(grid.AllLozenges, lozenge => Assert.Equal((2, 1.0, 3.0), (lozenge.Statistics.Count, lozenge.Statistics.Minimum, lozenge.Statistics.Maximum)));
            }
        }
    }
}
