/*
 * Runs the main window through `MainWindowUnderTest` and checks its lightbox, properties sheet,
 * reset, full screen, and the layout that is saved and read back across a restart. The lightbox
 * test records the opening and closing events in the order they are raised. The last test loads a
 * damaged layout file straight through `LayoutPreferences`, without any window.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Velbebex.Common.Types.Events;
using Velbebex.MVVM.IoC;
using Velbebex.Services.Layouts;
using Velbebex.Services.Viewports;
using Velbebex.ViewModels.MoreTools.ToolsPanel;
using Velbebex.ViewModels.ViewModels.MainView.Properties.Channels;
using Xunit;

namespace Velbebex.GarraRio.Tests.MainWindow
{
    /// <summary>
    /// The main window itself: the lightbox, the properties sheet, full screen, and its layout kept between
    /// starts.
    /// </summary>
    public class MainWindowTests
    {
        [Fact]
        public void TheLightbox_ShowsAToolsDialogOverTheWindow_ClosingItEndsTheDialog_AndADialogThatEndsClosesIt()
        {
            using (var main = new MainWindowUnderTest())
            {
                var events = new List<object>();
                // Both event types go into one list, so the final check covers their order as well
                // as their number.
                main.Events.GetEvent<LightboxOpeningEvent>().Subscribe(events.Add);
                main.Events.GetEvent<LightboxClosingEvent>().Subscribe(events.Add);
                main.Press("About");
                Assert.IsType<Velbebex.ViewModels.Dialogs.AboutBoxViewModel>(main.ViewModel.LightboxContent);
                // Pressing a second lightbox tool replaces the About box in place, and no closing
                // event is raised for it.
                main.Press("SetupWizard");
                var wizard = Assert.IsType<Velbebex.ViewModels.Dialogs.GuidedFlow.TabbedLightboxViewModel>(main.ViewModel.LightboxContent);
                // The wizard shows its three steps in order: "Select a test", "Channel settings"
                // and "Warnings".
                Assert.Equal(new[] { "Select a test", "Channel settings", "Warnings" }, wizard.Steps.Select(step => step.Title));
                main.ViewModel.CloseLightbox.Execute(null);
                // The second close finds the lightbox already shut and raises no second closing
                // event; the first close also disposed the wizard.
                main.ViewModel.CloseLightbox.Execute(null);
                Assert.False(main.ViewModel.IsLightboxOpen);
                Assert.True(wizard.IsDisposed);

                main.Press("SetupByChannelLabel");
                Assert.True(main.ViewModel.IsLightboxOpen);
                ((Velbebex.ViewModels.SetupByChannelLabel.SetupByChannelLabelViewModel)main.ViewModel.LightboxContent).CancelCommand.Execute(null);

                Assert.False(main.ViewModel.IsLightboxOpen);
                // Only two opening and closing pairs are recorded: one from About to the closed
                // wizard, one for the label dialog.
                Assert.Collection(events, e => Assert.IsType<LightboxOpeningEvent>(e), e => Assert.IsType<LightboxClosingEvent>(e),
                    e => Assert.IsType<LightboxOpeningEvent>(e), e => Assert.IsType<LightboxClosingEvent>(e));
            }
        }

        [Fact]
        public void ThePropertiesSheet_ShowsTheModelsChannels_AndTurnsThemOnAndOff()
        {
            using (var main = new MainWindowUnderTest())
            {
                var sheet = main.ViewModel.PropertiesSheet;
                // One entry per model channel, named A to D; the maths channel section is hidden
                // at start.
                var channels = sheet.ChannelProperties.Items.Cast<ChannelPropertiesViewModel>().ToList();
                Assert.Equal(new[] { "A", "B", "C", "D" }, channels.Select(c => c.Name));
                Assert.False(sheet.MathsChannelProperties.IsVisible);

                channels[3].IsEnabled = true;
                // Switching a channel on in the sheet writes through to the model at once.
                Assert.True(main.Model.Channels[3].Enabled);
                main.Model.Channels[3].Range = 20;
                channels[3].ShowOptions.Execute(null);
                // After `ShowOptions` the range text matches the range set on the model, shown
                // with a plus-minus sign and units.
                Assert.Equal("\u00B120 V", channels[3].RangeText);
            }
        }

        [Fact]
        public void ResetConfig_GivesTheScopeItsFirstChannelTimebaseAndTriggerSettings()
        {
            using (var main = new MainWindowUnderTest())
            {
                // Writes the model's whole settings block to a string, so one comparison covers
                // channels, timebase and trigger together.
                string Settings()
                {
                    var text = new StringWriter();
                    main.Model.GetSettings().WriteBlock(text);
                    return text.ToString();
                }

                var first = Settings();
                main.Model.Channels[1].Enabled = true;
                main.Model.Timebase.TimePerDivision = 2e-6;
                main.Model.Trigger.TriggerSource = "B";
                // Proves the three changes reach the settings text, so the equality after the
                // reset is not a vacuous pass.
                Assert.NotEqual(first, Settings());

                main.Press("ResetConfig");

                Assert.Equal(first, Settings());
            }
        }

        [Fact]
        public void FullScreen_FromItsTool_AndBack_ThroughTheFullScreenService()
        {
            using (var main = new MainWindowUnderTest())
            {
                // The full-screen tool is found by its type among all the tools and pressed
                // through its panel button.
                main.ViewModel.ToolsPanel.Tools.OfType<FullscreenModeToolsPanelViewModel>().Single().PressButton.Execute(null);
                Assert.True(main.ViewModel.IsFullscreen);

                // As the exit-full-screen control resolves it.
                VelbebexIoC.Default.Resolve<IFullscreenModeService>(nameof(IFullscreenModeService)).ExitFullscreen();
                Assert.False(main.ViewModel.IsFullscreen);
            }
        }

        [Fact]
        public void TheFullScreenService_LeavesAViewsFullScreen_WhileOneShows_AndLeavesTheWindowsAsItWas()
        {
            using (var main = new MainWindowUnderTest())
            {
                main.Press("FullscreenMode");
                // As the full-screen button on a view's tab asks for it; its body's view then opens the full-screen window.
                var body = main.ViewModel.MainViewportGrid.Members[0].Body;
                body.EnterFullscreen.Execute(null);

                VelbebexIoC.Default.Resolve<IFullscreenModeService>(nameof(IFullscreenModeService)).ExitFullscreen();
                Assert.False(body.ShouldFullscreen);
                // Leaving full screen clears only the view's flag; the window stays full screen
                // because the FullscreenMode tool put it there.
                Assert.True(main.ViewModel.IsFullscreen);
            }
        }

        [Fact]
        public void TheWindowsLayoutAndThePanelsState_AreKeptBetweenStarts()
        {
            using (var main = new MainWindowUnderTest())
            {
                main.ViewModel.WindowLeft = 40;
                main.ViewModel.WindowTop = 30;
                main.ViewModel.WindowWidth = 1000;
                main.ViewModel.WindowHeight = 700;
                main.ViewModel.IsMaximized = true;
                main.ViewModel.Layout.PanelsPosition = PanelPosition.FloatingDialog;
                main.ViewModel.ToolsPanel.Tools.Single(t => t.Key == "Masks").ToggleFavourite.Execute(null);
                main.ViewModel.ToolsPanel.Tools.Single(t => t.Key == "Print").ToggleFavourite.Execute(null);

                // `Restart` saves the layout and starts a new window from it, so everything below
                // is read back from storage.
                main.Restart();

                Assert.Equal(new double[] { 40, 30, 1000, 700 },
                    new[] { main.ViewModel.WindowLeft, main.ViewModel.WindowTop, main.ViewModel.WindowWidth, main.ViewModel.WindowHeight });
                Assert.True(main.ViewModel.IsMaximized);
                // Set through the layout and read back through the options panel, so both must
                // share one saved value.
                Assert.Equal(PanelPosition.FloatingDialog, main.ViewModel.OptionsPanel.PanelsPosition);
                // Favourites come back in the order they were toggled, and each one gets a button
                // on the favourites toolbar.
                Assert.Equal(new[] { "Masks", "Print" }, main.ViewModel.ToolsPanel.FilteredFavouritesList.Select(t => t.Key));
                Assert.Equal(2, main.ViewModel.FavouritesToolbarTray.Items.Count);
            }
        }

        [Fact]
        public void ALayoutFileThatCannotBeRead_GivesTheDefaults()
        {
            var path = Path.GetTempFileName();
            try
            {
                // The XML is cut off mid-attribute, so it cannot be parsed.
                File.WriteAllText(path, "<GarraRioLayout><Window Width=");
                var layout = LayoutPreferences.Load(path);
                // A file that cannot be read gives the defaults instead of throwing: width 1280, a
                // left position of NaN, docked panels and no favourites.
                Assert.Equal(1280, layout.WindowWidth);
                Assert.True(double.IsNaN(layout.WindowLeft));
                Assert.Equal(PanelPosition.Docked, layout.PanelsPosition);
                Assert.Empty(layout.Favourites);
            }
            finally
            {
                // The temporary file is deleted even when an assertion fails.
                File.Delete(path);
            }
        }
    }
}
