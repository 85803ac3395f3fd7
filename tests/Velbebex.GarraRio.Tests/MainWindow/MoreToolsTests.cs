/*
 * Runs the file and clipboard tools and the More Tools panel through `MainWindowUnderTest`. A
 * separate controller saves a capture into a temporary folder. The dialog service then picks that
 * file, and a recording clipboard is registered in `VelbebexIoC` so that copy results can be read
 * back. The second test collects tool presses from the event aggregator and follows which panel or
 * lightbox each press opens.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Velbebex.Common.Interfaces;
using Velbebex.Common.Types.Drawing.Interfaces;
using Velbebex.GarraRio.Tests.Dialogs;
using Velbebex.GarraRio.Reactive.SaveLoad;
using Velbebex.Helpers.Files;
using Velbebex.MVVM.IoC;
using Velbebex.ViewModels.Dialogs.File;
using Velbebex.ViewModels.MoreTools;
using Velbebex.ViewModels.MoreTools.OptionsPanel;
using Velbebex.ViewModels.MoreTools.Toolbar;
using Velbebex.ViewModels.MoreTools.ToolsPanel;
using Velbebex.ViewModels.OptionsPanel;
using Xunit;

namespace Velbebex.GarraRio.Tests.MainWindow
{
    public class MoreToolsTests
    {
        /// <summary>
        /// Keeps only the last text and image set, which is what the copy tools are checked
        /// against.
        /// </summary>
        private sealed class Clipboard : IClipboard
        {
            public string Text { get; private set; }

            public IImage Image { get; private set; }

            public void SetText(string text) => Text = text;

            public void SetImage(IImage image) => Image = image;
        }

        [Fact]
        public void TheFileTools_OpenACaptureChosen_AndCopyTheGraphAndItsBuffer_AndTheAnnotationsToolNotesTheGraph()
        {
            using (var folder = new TempFolder())
            using (var main = new MainWindowUnderTest())
            {
                // A second controller writes the capture, so opening it must bring channel A's
                // range of 20 into the window's own model.
                var saved = new DeviceController();
                saved.ScopeModel.Channels[0].Range = 20;
                var waveform = new WaveformItem(saved.ScopeModel.GetSettings(), 1);
                // Two samples on channel A; the copied text shows them at times 0 and 0.001.
                waveform.Buffers.Add(new CircularDataBuffer.WaveformBuffer(1e-3, 0, new[] { new CircularDataBuffer.ChannelSamples("A", "V", new[] { 1.0, 2.0 }) }));
                saved.Reactive.Saver.SetWaveform(waveform);
                saved.Reactive.Saver.Save(folder.File("capture.pssx"), new FileSaveOptions { FileType = GarraRioFileType.Pssx });
                var dialogs = main.Dialogs;
                // The dialog service answers the open dialog with the saved file, as a user's pick
                // would.
                dialogs.User = DialogServiceStandIn.Picks(folder.File("capture.pssx"));
                var clipboard = new Clipboard();
                // Every resolve of `IClipboard` returns this one instance, so the test sees what
                // the tools copied.
                VelbebexIoC.Default.Register<IClipboard>().Factory(type => clipboard);

                main.Press("OpenFile");
                // Exactly one dialog is shown, and it is the open dialog.
                Assert.IsType<OpenDialogViewModel>(Assert.Single(dialogs.Shown));
                Assert.Equal(folder.File("capture.pssx"), main.Model.Waveform.FilePath);
                Assert.Equal(20, main.Model.Channels[0].Range);

                main.Press("CopyAsText");
                // The copied text is CSV with a header naming the channel and its units, then one
                // row per sample.
                Assert.Equal(new[] { "Time (s),A (V)", "0,1", "0.001,2" }, clipboard.Text.Trim().Split(new[] { Environment.NewLine }, StringSplitOptions.None));
                var graph = main.ViewModel.MainViewportGrid.SelectedGraph;
                graph.Size = new Velbebex.Common.Types.Drawing.Size(40, 30);
                main.Press("CopyAsImage");
                // The copied image takes its size from the selected graph, here 40 by 30.
                Assert.Equal(new[] { 40, 30 }, new[] { clipboard.Image.Width, clipboard.Image.Height });

                // Annotations acts on the selected graph and adds one text annotation to it.
                main.Press("Annotations");
                Assert.Single(graph.TextAnnotations);
            }
        }

        [Fact]
        public void TheMoreToolsPanel_GroupsEveryTool_AndATool_OpensItsPanel_OrIsPublishedForTheAreaThatOwnsIt()
        {
            using (var main = new MainWindowUnderTest())
            {
                var pressed = new List<MoreToolsViewModelBase>();
                // Tool presses are published on the event aggregator; the test records them to
                // check which presses are announced and in what order.
                main.Events.GetEvent<MoreToolsViewModelBase>().Subscribe(pressed.Add);

                main.ViewModel.ToolbarTray.MoreTools.ShowPanel.Execute(null);
                var panel = Assert.IsType<MoreToolsOptionsPanelViewModel>(main.ViewModel.OptionsPanel.Panel);
                var grouped = panel.Groups.SelectMany(g => g.Tools).ToList();
                // Every tool appears in exactly one group of the panel; both sides are sorted by
                // key, since the panel orders them differently.
                Assert.Equal(main.ViewModel.ToolsPanel.Tools.OrderBy(t => t.Key), grouped.OrderBy(t => t.Key));
                Assert.Equal("Measure and analyse", panel.Groups[0].Title);

                // A tool's heart in the panel makes it a favourite: its button joins the favourites toolbar.
                grouped.OfType<SetupWizardToolsPanelViewModel>().Single().ToggleFavourite.Execute(null);
                // Toggling a favourite puts the tool's toolbar button on the favourites tray, and
                // that press is not published.
                Assert.IsType<SetupWizardToolbarViewModel>(Assert.Single(main.ViewModel.FavouritesToolbarTray.Items));

                grouped.OfType<RulersToolsPanelViewModel>().Single().PressButton.Execute(null);
                Assert.IsType<RulersOptionsPanelViewModel>(main.ViewModel.OptionsPanel.Panel);
                // Rulers replaces the More Tools panel in the options area, and the replaced panel
                // is disposed.
                Assert.True(panel.IsDisposed);

                var about = main.ViewModel.ToolsPanel.Tools.OfType<AboutToolsPanelViewModel>().Single();
                about.PressButton.Execute(null);
                // About opens in the lightbox and leaves the options panel as it was.
                Assert.IsType<RulersOptionsPanelViewModel>(main.ViewModel.OptionsPanel.Panel);
                Assert.IsType<Velbebex.ViewModels.Dialogs.AboutBoxViewModel>(main.ViewModel.LightboxContent);
                // Only the Rulers and About presses are published, in that order; the More Tools
                // and favourite commands are not.
                Assert.Equal(new MoreToolsViewModelBase[] { grouped.OfType<RulersToolsPanelViewModel>().Single(), about }, pressed);

                // The tools panel's first entry opens the More Tools panel too.
                main.ViewModel.ToolsPanel.MoreToolsToolsPanelViewModel.PressButton.Execute(null);
                Assert.IsType<MoreToolsOptionsPanelViewModel>(main.ViewModel.OptionsPanel.Panel);
            }
        }
    }
}
