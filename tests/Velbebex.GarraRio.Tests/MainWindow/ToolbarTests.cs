/*
 * Checks the main window's toolbars against the scope model in both directions. A command on a
 * toolbar must change main.Model, and a change made to the model, an imported setup or another
 * panel must show back on the toolbar. Tests that capture first prepare the model with
 * ScopeStandIn.SetUp and then connect main.Controller to the ScopeStandIn device; both are
 * disposed when the test ends. Run and stop polls in real time, while playback gives a
 * HistoricalScheduler to MainWindowUnderTest so the test advances time itself. The Collection
 * attribute puts these tests in one xUnit collection, so they never run in parallel with other
 * tests in it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reactive.Concurrency;
using System.Threading;
using GarraRio.ViewModels;
using NorleFen.Triggers;
using Velbebex.GarraRio.Reactive.Enums;
using Velbebex.MVVM.IoC;
using Velbebex.ViewModels.MoreTools.Toolbar;
using Velbebex.ViewModels.OptionsPanel;
using Velbebex.ViewModels.Toolbars;
using Velbebex.ViewModels.ViewModels.MainView.Properties.Channels;
using Xunit;

namespace Velbebex.GarraRio.Tests.MainWindow
{
    /// <summary>
    /// The main window's toolbars: what each sets reaches the scope model, and what the model holds shows.
    /// </summary>
    [Collection("Scope stand-in")]
    public class ToolbarTests
    {
        [Fact]
        public void CaptureMode_SetsTheModelsMode_WhichTheInstrumentsPanelShows()
        {
            using (var main = new MainWindowUnderTest())
            {
                var toolbar = main.ViewModel.ToolbarTray.CaptureMode;
                toolbar.Select.Execute(CaptureMode.Spectrum);

                Assert.Equal(CaptureMode.Spectrum, main.Model.CaptureMode);
                // A new instruments panel built directly on the model shows the mode the toolbar
                // set, with exactly one instrument selected.
                var instruments = new InstrumentsOptionsPanelViewModel(main.Model);
                Assert.Equal(CaptureMode.Spectrum, instruments.Instruments.Single(i => i.IsSelected).Instrument);
                // Selecting an instrument in the panel reaches the toolbar through the model,
                // which is the reverse of the path above.
                instruments.Instruments.Single(i => i.Instrument == CaptureMode.Scope).Select.Execute(null);
                Assert.Equal(CaptureMode.Scope, toolbar.Mode);
            }
        }

        [Fact]
        public void RunAndStop_OnTheScopeStandIn_CaptureBuffersUntilStopped_AndTheBuffersToolbarShowsTheNewest()
        {
            using (var scope = new ScopeStandIn())
            using (var main = new MainWindowUnderTest())
            {
                ScopeStandIn.SetUp(main.Model);
                // At most four buffers are kept, so however long the run lasts it ends with
                // between two and four buffers.
                main.Model.Timebase.BufferCount = 4;
                main.Controller.Connect(scope.Device);
                var playback = main.ViewModel.ToolbarTray.CapturePlayback;
                var buffers = main.ViewModel.ToolbarTray.WaveformBuffer;

                playback.ToggleCommand.Execute(null);
                Assert.True(playback.IsRunning);
                Assert.True(main.ViewModel.ToolboxCurrentlyBusy);
                var watch = Stopwatch.StartNew();
                // Polls until there are at least two buffers but gives up after 30 seconds, so a
                // device that never captures fails the range check below instead of hanging the
                // test.
                while (main.Model.BufferCount < 2 && watch.Elapsed < TimeSpan.FromSeconds(30))
                    Thread.Sleep(10);
                playback.ToggleCommand.Execute(null);

                Assert.False(playback.IsRunning);
                Assert.False(main.ViewModel.ToolboxCurrentlyBusy);
                // The count is read after stopping; its exact value depends on timing, so only its
                // range is checked.
                var count = main.Model.BufferCount;
                Assert.InRange(count, 2, 4);
                Assert.Equal(DeviceInstanceState.Opened, main.Model.State);
                Assert.Equal(count, buffers.BufferCount);
                // BufferNumber counts from 1, so when it equals the count the newest buffer is
                // shown.
                Assert.Equal(count, buffers.BufferNumber);
                Assert.Equal(new[] { "A", "B" }, main.Model.SelectedBuffer.Channels.Select(c => c.Name));
                // Waiting 200 ms with no new buffer shows that capture has really stopped, not
                // only the toolbar.
                Thread.Sleep(200);
                Assert.Equal(count, main.Model.BufferCount);
            }
        }

        [Fact]
        public void Playback_WithoutADevice_ShowsTheBuffersOfTheCaptureInTurn_AndStopsAtTheNewest()
        {
            var scheduler = new HistoricalScheduler();
            using (var scope = new ScopeStandIn())
            using (var main = new MainWindowUnderTest(scheduler))
            {
                ScopeStandIn.SetUp(main.Model);
                main.Controller.Connect(scope.Device);
                // Three captures make three buffers; disconnecting afterwards leaves playback with
                // no device, so it steps through the buffers already held.
                for (var i = 0; i < 3; i++)
                    main.Controller.Capture(TimeSpan.FromSeconds(5));
                main.Controller.Disconnect();
                var playback = main.ViewModel.ToolbarTray.CapturePlayback;

                playback.ToggleCommand.Execute(null);
                Assert.True(playback.IsPlaying);
                // Playback starts at the oldest buffer, index 0.
                Assert.Equal(0, main.Model.SelectedBufferIndex);
                scheduler.AdvanceBy(CapturePlaybackToolbarViewModel.PlaybackInterval);
                Assert.Equal(1, main.Model.SelectedBufferIndex);
                scheduler.AdvanceBy(CapturePlaybackToolbarViewModel.PlaybackInterval);

                Assert.Equal(2, main.Model.SelectedBufferIndex);
                // Reaching index 2, the newest of the three buffers, ends playback.
                Assert.False(playback.IsRunning);
                scheduler.AdvanceBy(CapturePlaybackToolbarViewModel.PlaybackInterval);
                // One more interval moves nothing, since playback has stopped.
                Assert.Equal(2, main.Model.SelectedBufferIndex);
            }
        }

        [Fact]
        public void BuffersToolbar_StepsThroughTheCapturesBuffers_WithinThem_AndOpensTheNavigator()
        {
            using (var scope = new ScopeStandIn())
            using (var main = new MainWindowUnderTest())
            {
                ScopeStandIn.SetUp(main.Model);
                main.Controller.Connect(scope.Device);
                main.Controller.Capture(TimeSpan.FromSeconds(5));
                main.Controller.Capture(TimeSpan.FromSeconds(5));
                var first = main.Model.Waveform.Buffers[0];
                var toolbar = main.ViewModel.ToolbarTray.WaveformBuffer;

                // Two captures make two buffers, and the toolbar shows the newest as number 2; Up
                // is disabled because there is no buffer above it.
                Assert.Equal(2, toolbar.BufferNumber);
                Assert.False(toolbar.Up.CanExecute(null));
                toolbar.Down.Execute(null);
                Assert.Equal(1, toolbar.BufferNumber);
                // Number 1 is Buffers[0], the first capture, and Down is disabled at the bottom.
                Assert.Same(first, main.Model.SelectedBuffer);
                Assert.False(toolbar.Down.CanExecute(null));

                toolbar.ShowPanel.Execute(null);
                Assert.IsType<WaveformNavigatorOptionsPanelViewModel>(main.ViewModel.OptionsPanel.Panel);
                // The navigator button toggles: a second press closes the panel it opened.
                toolbar.ShowPanel.Execute(null);
                Assert.False(main.ViewModel.OptionsPanel.IsOpen);
            }
        }

        [Fact]
        public void TimebaseAndTriggerToolbars_StepTheModelsSettings()
        {
            using (var main = new MainWindowUnderTest())
            {
                var timebase = main.ViewModel.ToolbarTray.Timebase;
                main.Model.Timebase.TimePerDivision = 1.5e-4;
                // 150 µs/div is no choice: up goes to the next one, 200 µs/div, and sets the samples for it.
                timebase.Up.Execute(null);
                Assert.Equal(2e-4, main.Model.Timebase.TimePerDivision, 12);
                // Ten divisions at 200 µs each span 2 ms, so the expected sample rate is
                // MaximumSamples over 2e-3 seconds.
                Assert.Equal(main.Model.Timebase.MaximumSamples / 2e-3, main.Model.Timebase.SampleRate, 6);
                Assert.Equal("200 \u00B5s/div", timebase.TimebaseText);
                main.Model.Timebase.TimePerDivision = 2e-6;
                // From 2 µs/div, Down goes to the next choice below, shown as 1.00 µs/div.
                timebase.Down.Execute(null);
                Assert.Equal("1.00 \u00B5s/div", timebase.TimebaseText);
                main.Model.Timebase.TimePerDivision = 5000;
                // No choice is expected above 5000 s/div, so Up cannot run.
                Assert.False(timebase.Up.CanExecute(null));

                var trigger = main.ViewModel.ToolbarTray.TriggerOptions;
                main.Model.Trigger.TriggerSource = "B";
                // One Up moves the mode to Repeat, and the source B set on the model stays.
                trigger.Up.Execute(null);
                Assert.Equal(TriggerMode.Repeat, main.Model.Trigger.Mode);
                Assert.Equal("B", main.Model.Trigger.Source);
                trigger.Down.Execute(null);
                // Two Downs from Repeat reach None, which clears the model's trigger source and is
                // the last step, so Down is then disabled.
                trigger.Down.Execute(null);
                Assert.Equal(TriggerMode.None, trigger.Mode);
                Assert.Null(main.Model.Trigger.Source);
                Assert.False(trigger.Down.CanExecute(null));
                trigger.ShowPanel.Execute(null);
                Assert.IsType<TriggerOptionsPanelViewModel>(main.ViewModel.OptionsPanel.Panel);
            }
        }

        [Fact]
        public void ASetupImported_ShowsAtOnceInTheToolbarsAndTheChannelsButtons()
        {
            using (var folder = new TempFolder())
            using (var main = new MainWindowUnderTest())
            {
                // A separate controller's model holds the setup to import: a trigger level of
                // 0.25, 1 ms/div, and a range of 20 on the second channel.
                var saved = new DeviceController();
                saved.ScopeModel.Trigger.Level = 0.25;
                saved.ScopeModel.Timebase.TimePerDivision = 1e-3;
                saved.ScopeModel.Channels[1].Range = 20;

                // What each shows as it tells its view to read again.
                var shown = new List<string>();
                var trigger = main.ViewModel.ToolbarTray.TriggerOptions;
                var entry = (ChannelPropertiesViewModel)main.ViewModel.PropertiesSheet.ChannelProperties.Items[1];
                var button = VelbebexIoC.Default.Resolve<Velbebex.ViewModels.ChannelOptions.ChannelOptionsPanelViewModel>().ChannelGroups[1];
                var timebase = main.ViewModel.ToolbarTray.Timebase;
                // Each handler reads the value when the notification is raised, so a string
                // holding the new value proves the view model already held that value when it told
                // its view.
                trigger.PropertyChanged += (sender, e) => shown.Add("trigger " + trigger.Level.ToString(CultureInfo.InvariantCulture));
                timebase.PropertyChanged += (sender, e) => shown.Add("timebase " + timebase.TimePerDivision.ToString(CultureInfo.InvariantCulture));
                entry.PropertyChanged += (sender, e) => shown.Add("entry " + entry.RangeText);
                button.PropertyChanged += (sender, e) => shown.Add("button " + button.RangeText);
                // One import must reach all four view models; the assertions only need each new
                // value to appear among the notifications, in any order.
                main.OpenSetup(saved.ScopeModel.GetSettings(), folder.File("setup.pssettings"));

                Assert.Contains("trigger 0.25", shown);
                Assert.Contains("timebase 0.001", shown);
                Assert.Contains("entry \u00B120 V", shown);
                Assert.Contains("button \u00B120 V", shown);
            }
        }

        [Fact]
        public void Favourites_ShowInTheToolsPanelAndTheFavouritesToolbar_InTheOrderChosen()
        {
            using (var main = new MainWindowUnderTest())
            {
                var tools = main.ViewModel.ToolsPanel;
                var rulers = tools.Tools.Single(t => t.Key == "Rulers");
                var measurements = tools.Tools.Single(t => t.Key == "Measurements");
                var annotations = tools.Tools.Single(t => t.Key == "Annotations");

                // Favourites keep the order in which they were toggled on, not the tools panel's
                // own order.
                rulers.ToggleFavourite.Execute(null);
                measurements.ToggleFavourite.Execute(null);
                annotations.ToggleFavourite.Execute(null);
                Assert.Equal(new[] { rulers, measurements, annotations }, tools.FilteredFavouritesList);
                // Annotations has no button in the favourites toolbar.
                var items = main.ViewModel.FavouritesToolbarTray.Items;
                Assert.IsType<RulersToolbarViewModel>(items[0]);
                Assert.IsType<MeasurementsToolbarViewModel>(items[1]);
                // There are only two buttons: Annotations gets none even though it is a favourite,
                // so Measurements sits at index 1.
                Assert.Equal(2, items.Count);

                // A button on the favourites toolbar opens the same options panel as its tool.
                items[1].PressButton.Execute(null);
                Assert.IsType<MeasurementsOptionsPanelViewModel>(main.ViewModel.OptionsPanel.Panel);

                // A favourite that cannot be used now leaves both, and comes back in its place.
                rulers.IsAvailable = false;
                Assert.Equal(new[] { measurements, annotations }, tools.FilteredFavouritesList);
                rulers.IsAvailable = true;
                Assert.Equal(new[] { rulers, measurements, annotations }, tools.FilteredFavouritesList);
                // The toolbar button comes back at index 0 as well, following the favourites
                // order.
                Assert.IsType<RulersToolbarViewModel>(items[0]);

                // Toggling the favourite off removes it from both lists, unlike IsAvailable, which
                // only hides it.
                rulers.ToggleFavourite.Execute(null);
                Assert.Equal(new[] { measurements, annotations }, tools.FilteredFavouritesList);
                Assert.IsType<MeasurementsToolbarViewModel>(Assert.Single(items));
            }
        }
    }
}
