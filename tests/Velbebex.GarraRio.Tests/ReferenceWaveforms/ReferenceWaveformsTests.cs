/*
 * Exercises reference waveforms through the main window. A channel of the capture is copied as a
 * reference, drawn over the selected graph and listed in the properties sheet. It is then changed
 * by scale, offset, delay and visibility, saved with a .pssx file and brought back when that file
 * opens. Pixel snapshots of the graph image, taken before and after each change, show whether the
 * graph redrew. A second test checks that the add command, shown before any capture, becomes
 * usable and announces the change when one arrives.
 */
using System;
using System.IO;
using System.Linq;
using Velbebex.Common.Types.Drawing;
using Velbebex.GarraRio.FileHandling;
using Velbebex.GarraRio.Reactive.SaveLoad;
using Velbebex.GarraRio.Tests.MainWindow;
using Velbebex.GarraRio.Tests.Measurements;
using Velbebex.Helpers.Files;
using Velbebex.ViewModels.MoreTools.ToolsPanel;
using Velbebex.ViewModels.ReferenceWaveforms;
using Xunit;

namespace Velbebex.GarraRio.Tests.ReferenceWaveforms
{
    public class ReferenceWaveformsTests : IDisposable
    {
        private readonly TempFolder _folder = new TempFolder();

        public void Dispose()
        {
            _folder.Dispose();
        }

        [Fact]
        public void AChannelCopiedAsAReference_IsDrawnAsSet_ShowsInTheSheet_AndIsSavedWithTheFile()
        {
            using (var main = new MainWindowUnderTest())
            {
                var graph = main.ViewModel.MainViewportGrid.SelectedGraph;
                // A fixed size gives the graph image a set number of pixels, so the snapshots
                // below can be compared.
                graph.Size = new Size(101, 81);
                var sine = TestWaveforms.Sine(200, 50, 1);
                main.Model.AddBuffer(TestWaveforms.Buffer(sine, TestWaveforms.Trapezoid(200, 100, 2)));
                // Snapshot with no reference; hiding the reference later must give back exactly
                // these pixels.
                var withoutReference = graph.Image.GetPixelData();
                main.ViewModel.ToolsPanel.Tools.OfType<ReferenceWaveformsToolsPanelViewModel>().Single().PressButton.Execute(null);
                var references = Assert.IsType<ReferenceWaveformAddSectionViewModel>(main.ViewModel.OptionsPanel.Panel.Options);

                references.Sources.Single(source => source.Channel == "A").AddCommand.Execute(null);
                var reference = references.References.Single();
                Assert.True(reference.Visible);
                Assert.Same(reference.Reference, Assert.Single(graph.ShownReferences));
                var drawn = graph.Image.GetPixelData();
                Assert.NotEqual(withoutReference, drawn);
                Assert.IsType<ReferenceWaveformGroupViewModel>(Assert.Single(main.ViewModel.PropertiesSheet.ReferenceWaveformProperties.Items));

                // The graph draws it again as scaled, offset and delayed; hidden, it is not drawn.
                reference.Scale = 2;
                reference.Offset = 0.5;
                Assert.NotEqual(drawn, graph.Image.GetPixelData());
                reference.Delay = 1e-3;
                // Values take scale and offset: ValueAt(10) is 2 times the sine's sample 10 plus
                // 0.5. Times take the delay: sample 10, at 10 µs, moves to 1.01 ms, compared to 12
                // decimals.
                Assert.Equal(2 * sine[10] + 0.5, reference.Reference.ValueAt(10));
                Assert.Equal(10e-6 + 1e-3, reference.Reference.TimeAt(10), 12);
                reference.Delay = 0;
                reference.Visible = false;
                Assert.Equal(withoutReference, graph.Image.GetPixelData());
                reference.Visible = true;

                // With AttachReferenceChannels set, the file header, read on its own without
                // loading the capture, carries ContainsReferences.
                main.Controller.Reactive.Saver.Save(_folder.File("references.pssx"), new FileSaveOptions { FileType = GarraRioFileType.Pssx, AttachReferenceChannels = true });
                var header = new FileHeaderReader();
                using (var stream = File.OpenRead(_folder.File("references.pssx")))
                    header.Read(stream);
                Assert.True(header.Settings.GetBool("ContainsReferences", false));

                // The file opened from the window brings its references.
                main.ViewModel.OpenFileCommand.Execute(_folder.File("references.pssx"));
                // Opening the file replaces the reference with a new instance. Scale and offset
                // come back as saved, and the delay as 0, as it was reset before saving. The
                // samples are the raw sine, not scaled.
                var loaded = references.References.Single();
                Assert.NotSame(reference, loaded);
                Assert.Equal(("A ref 1", "A", 2.0, 0.5, 0.0), (loaded.Name, loaded.Source, loaded.Scale, loaded.Offset, loaded.Delay));
                Assert.Equal(sine, loaded.Reference.Samples);
                Assert.Same(loaded.Reference, Assert.Single(graph.ShownReferences));

                // A new capture on the device keeps the references shown.
                main.Model.AddBuffer(TestWaveforms.Buffer(sine));
                Assert.Same(loaded.Reference, main.Model.Waveform.References.Single());
            }
        }

        [Fact]
        public void TheAddButtons_ShownBeforeACapture_EnableWhenOneArrives()
        {
            using (var main = new MainWindowUnderTest())
            {
                main.Press("ReferenceWaveforms");
                var add = Assert.IsType<ReferenceWaveformAddSectionViewModel>(main.ViewModel.OptionsPanel.Panel.Options).Sources.Single(source => source.Channel == "A").AddCommand;
                // Before any capture there is nothing to copy, so the command is off; the handler
                // records whether the command announces the change rather than only changing its
                // answer.
                Assert.False(add.CanExecute(null));
                var raised = false;
                add.CanExecuteChanged += (sender, e) => raised = true;

                main.Model.AddBuffer(TestWaveforms.Buffer(TestWaveforms.Sine(200, 50, 1)));

                Assert.True(raised);
                Assert.True(add.CanExecute(null));
            }
        }
    }
}
