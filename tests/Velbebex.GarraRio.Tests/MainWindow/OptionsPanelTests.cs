/*
 * Drives the main window's view models through their commands and checks what the options panel
 * holds afterwards. Each test builds its own MainWindowUnderTest and disposes it at the end, so no
 * panel or selection carries into the next test. The OptionsPanel view model's Panel property
 * holds the one panel shown. The tests compare that panel with model objects and with instances
 * that the VelbebexIoC container resolves. They expect a panel that is replaced or closed to
 * report IsDisposed.
 */
using System.Linq;
using Velbebex.GarraRio.Reactive.Enums;
using Velbebex.Services.Layouts;
using ChannelOptionsViewModel = Velbebex.ViewModels.ChannelOptions.ChannelOptionsViewModel;
using Velbebex.ViewModels.MoreTools;
using Velbebex.ViewModels.MoreTools.ToolsPanel;
using Velbebex.ViewModels.OptionsPanel;
using Velbebex.ViewModels.Settings;
using Velbebex.ViewModels.Viewports;
using Velbebex.ViewModels.WaveformNavigator;
using Velbebex.ViewModels.ViewModels.MainView.Properties.Channels;
using Xunit;

namespace Velbebex.GarraRio.Tests.MainWindow
{
    /// <summary>
    /// The options panel: one panel at a time, opened from the properties sheet and the toolbars, and the
    /// tabs a panel shows.
    /// </summary>
    public class OptionsPanelTests
    {
        [Fact]
        public void AChannelsEntry_OpensItsOptions_AnotherChannelTakesThePanel_AndPressingAgainClosesIt()
        {
            using (var main = new MainWindowUnderTest())
            {
                var optionsPanel = main.ViewModel.OptionsPanel;
                // The entries are cast in sheet order, so index 1 is channel B and index 2 is
                // channel C, the same order as main.Model.Channels.
                var channels = main.ViewModel.PropertiesSheet.ChannelProperties.Items.Cast<ChannelPropertiesViewModel>().ToList();

                channels[1].ShowOptions.Execute(null);
                var panelB = Assert.IsType<ChannelOptionsPanelViewModel>(optionsPanel.Panel);
                // This is the same reference, not an equal copy: the panel works on the model's
                // own channel object.
                Assert.Same(main.Model.Channels[1], panelB.Channel);
                // Its options are the channel options of channel B.
                Assert.Equal("B", Assert.IsType<ChannelOptionsViewModel>(panelB.Options).Name);
                // Opening a channel's options also selects that channel's entry in the sheet, and
                // only that one.
                Assert.Equal(new[] { "B" }, channels.Where(c => c.IsSelected).Select(c => c.Name));
                panelB.Selected.Execute(null);
                Assert.True(panelB.IsSelected);

                channels[2].ShowOptions.Execute(null);
                // Showing another channel replaces the panel rather than stacking a second one,
                // and the replaced panel is disposed.
                Assert.True(panelB.IsDisposed);
                Assert.Equal("C", Assert.IsType<ChannelOptionsPanelViewModel>(optionsPanel.Panel).ChannelName);
                // Pressing the same channel's button while its panel is open toggles it: the panel
                // closes and the sheet selection is cleared.
                channels[2].ShowOptions.Execute(null);
                Assert.False(optionsPanel.IsOpen);
                Assert.DoesNotContain(channels, c => c.IsSelected);
            }
        }

        [Fact]
        public void TheTimebasePanelsTabs_FollowTheCaptureMode_AndThePanelFollowsTheLayoutsPosition()
        {
            using (var main = new MainWindowUnderTest())
            {
                main.ViewModel.ToolbarTray.Timebase.ShowPanel.Execute(null);
                var panel = Assert.IsType<TimebaseOptionsPanelViewModel>(main.ViewModel.OptionsPanel.Panel);
                // In the default capture mode neither the persistence tabs nor the spectrum tabs
                // show.
                Assert.False(panel.ShowPersistenceTabs);
                Assert.False(panel.ShowSpectrumTabs);

                main.ViewModel.ToolbarTray.CaptureMode.Select.Execute(CaptureMode.Persistence);
                Assert.True(panel.ShowPersistenceTabs);
                // The two sets of tabs exclude each other: switching from Persistence to Spectrum
                // hides the persistence tabs as it shows the spectrum ones.
                main.ViewModel.ToolbarTray.CaptureMode.Select.Execute(CaptureMode.Spectrum);
                Assert.False(panel.ShowPersistenceTabs);
                Assert.True(panel.ShowSpectrumTabs);

                Assert.Equal(PanelPosition.Docked, panel.PanelsPosition);
                // The panel reads its position from the layout, so a change there shows without
                // reopening the panel.
                main.ViewModel.Layout.PanelsPosition = PanelPosition.FloatingDialog;
                Assert.Equal(PanelPosition.FloatingDialog, panel.PanelsPosition);
                main.ViewModel.OptionsPanel.Close.Execute(null);
                Assert.False(main.ViewModel.OptionsPanel.IsOpen);
                Assert.True(panel.IsDisposed);
            }
        }

        [Fact]
        public void EachToolsPanel_ShowsTheOptionsOfTheAreaThatOwnsThem()
        {
            using (var main = new MainWindowUnderTest())
            {
                var window = main.ViewModel;
                // Presses one tool's button in the tools panel and returns the options of the
                // panel it opens; Single fails the test if the tools panel holds no tool of that
                // type or more than one.
                object OptionsOf<TTool>() where TTool : MoreToolsViewModelBase
                {
                    window.ToolsPanel.Tools.OfType<TTool>().Single().PressButton.Execute(null);
                    return window.OptionsPanel.Panel.Options;
                }

                // Each area's view model as its registration gives it to the program.
                T Resolved<T>() => Velbebex.MVVM.IoC.VelbebexIoC.Default.Resolve<T>();

                // Assert.Same checks that these panels show the container's shared instance, so
                // the panel and the rest of the program work on one object.
                Assert.Same(Resolved<Velbebex.ViewModels.Measurements.MeasurementsViewModel>(), OptionsOf<MeasurementsToolsPanelViewModel>());
                Assert.Same(Resolved<Velbebex.ViewModels.Masks.MasksViewModel>(), OptionsOf<MasksToolsPanelViewModel>());
                Assert.Same(Resolved<Velbebex.ViewModels.MathsChannels.MathsChannelsViewModel>(), OptionsOf<MathChannelsToolsPanelViewModel>());
                Assert.Same(Resolved<Velbebex.ViewModels.ReferenceWaveforms.ReferenceWaveformAddSectionViewModel>(), OptionsOf<ReferenceWaveformsToolsPanelViewModel>());
                Assert.Same(Resolved<Velbebex.ViewModels.DeepMeasure.DeepMeasureViewModel>(), OptionsOf<DeepMeasureToolsPanelViewModel>());
                Assert.Same(Resolved<Velbebex.ViewModels.Actions.ActionsViewModel>(), OptionsOf<ActionsToolsPanelViewModel>());
                // The rulers come from the graph selected in the viewport grid, not from the
                // container.
                Assert.Same(window.MainViewportGrid.SelectedGraph.Rulers, OptionsOf<RulersToolsPanelViewModel>());
                // Settings and viewports options are only type-checked, since they are not
                // expected to be the container's instances.
                Assert.IsType<SettingsViewModel>(OptionsOf<SettingsToolsPanelViewModel>());
                var viewports = Assert.IsType<ViewportsOptionsViewModel>(OptionsOf<ViewportsToolsPanelViewModel>());

                window.ToolbarTray.WaveformBuffer.ShowPanel.Execute(null);
                // Opening another panel from a toolbar disposes the viewports options it replaces;
                // the navigator options below are disposed the same way.
                Assert.True(viewports.IsDisposed);
                var navigator = Assert.IsType<WaveformNavigatorOptionsViewModel>(window.OptionsPanel.Panel.Options);
                window.ToolbarTray.Timebase.ShowPanel.Execute(null);
                Assert.True(navigator.IsDisposed);
                Assert.Same(Resolved<Velbebex.ViewModels.Spectrum.SpectrumViewModel>(), Assert.IsType<TimebaseOptionsPanelViewModel>(window.OptionsPanel.Panel).SpectrumOptions);
            }
        }
    }
}
