/*
 * Drives the maths channels tool: a formula built in the editor, the channel computed and drawn on
 * the selected graph, its entry in the sheet, and a formula the editor refuses. The graph's pixel
 * data is read before any maths channel exists. Later reads are compared with it to tell whether
 * the channel is drawn.
 */
using System.Linq;
using Velbebex.Common.Types.Drawing;
using Velbebex.GarraRio.Tests.MainWindow;
using Velbebex.GarraRio.Tests.Measurements;
using Velbebex.ViewModels.MathsChannels;
using Velbebex.ViewModels.MoreTools.ToolsPanel;
using Xunit;

namespace Velbebex.GarraRio.Tests.MathsChannels
{
    public class MathsChannelsTests
    {
        [Fact]
        public void AFormulaWrittenInTheEditor_IsComputedOnTheCaptureAndDrawn_AndAFormulaWithAnErrorIsRefused()
        {
            using (var main = new MainWindowUnderTest())
            {
                var graph = main.ViewModel.MainViewportGrid.SelectedGraph;
                graph.Size = new Size(101, 81);
                var sine = TestWaveforms.Sine(100, 50, 1);
                var ramp = Enumerable.Range(0, 100).Select(i => i / 100.0).ToArray();
                main.Model.AddBuffer(TestWaveforms.Buffer(sine, ramp));
                // This is a snapshot of the image with only channels A and B drawn, kept to
                // compare with later.
                var channelsOnly = graph.Image.GetPixelData();
                main.ViewModel.ToolsPanel.Tools.OfType<MathChannelsToolsPanelViewModel>().Single().PressButton.Execute(null);
                var maths = Assert.IsType<MathsChannelsViewModel>(main.ViewModel.OptionsPanel.Panel.Options);

                maths.NewChannelCommand.Execute(null);
                var editor = maths.Editor;
                editor.Name = "Sum";
                // "A" typed, then "+" and "B" from the editor's buttons at the caret; a section's shorter rows end in empty places.
                editor.Entry.Formula = "A";
                // SelectionStart 1 puts the caret after the A, so the buttons below insert after
                // it.
                editor.Entry.SelectionStart = 1;
                // Every section's rows are flattened into one list; the null-conditional Text
                // passes over the empty places.
                var buttons = editor.InsertSections.Sections.SelectMany(section => section.Rows).SelectMany(row => row).ToList();
                buttons.Single(item => item?.Text == "+").InsertCommand.Execute(null);
                buttons.Single(item => item?.Text == "B").InsertCommand.Execute(null);
                Assert.Equal("A+B", editor.Entry.Formula);
                // Each row is padded to its section's column count, so the sections form full
                // grids.
                Assert.All(editor.InsertSections.Sections, section => Assert.All(section.Rows, row => Assert.Equal(section.Columns, row.Count)));
                editor.FinishCommand.Execute(null);
                // Finishing a valid formula closes the editor.
                Assert.Null(maths.Editor);

                // The graph computes the channel on the buffer it shows and draws it; the sheet shows the maths channels.
                var (channel, computed) = Assert.Single(graph.MathsChannels);
                Assert.Equal("Sum", computed.Name);
                // The sum is taken sample by sample: the ramp adds i / 100 to sample i of the
                // sine, for example 0.25 at sample 25.
                Assert.Equal(sine.Zip(ramp, (a, b) => a + b), computed.Samples);
                Assert.NotEqual(channelsOnly, graph.Image.GetPixelData());
                Assert.IsType<MathsChannelGroupViewModel>(Assert.Single(main.ViewModel.PropertiesSheet.MathsChannelProperties.Items));
                channel.Active = false;
                Assert.Empty(graph.MathsChannels);
                // Deactivating the channel removes it from the graph and from the sheet, and the
                // image goes back to exactly the pixels it had before.
                Assert.Equal(channelsOnly, graph.Image.GetPixelData());
                Assert.Empty(main.ViewModel.PropertiesSheet.MathsChannelProperties.Items);

                maths.NewChannelCommand.Execute(null);
                maths.Editor.Name = "Broken";
                maths.Editor.Entry.Formula = "A+*B";
                // An invalid formula keeps the editor open with an error message, and no channel
                // is added; the one channel left in Channels is the inactive Sum.
                maths.Editor.FinishCommand.Execute(null);
                Assert.False(maths.Editor.IsValid);
                Assert.False(string.IsNullOrEmpty(maths.Editor.ErrorMessage));
                Assert.Single(maths.Channels);
            }
        }
    }
}
