using System.Linq;
using System.Reactive.Concurrency;
using Velbebex.Common.Types.Drawing;
using Velbebex.Common.Types.Mouse;
using Velbebex.GarraRio.Tests.MainWindow;
using Velbebex.ViewModels.Graph;
using Velbebex.ViewModels.MoreTools.ToolsPanel;
using Velbebex.ViewModels.Rulers;
using Xunit;
using static Velbebex.GarraRio.Tests.ScopeDisplay.MadeCaptures;
using EngineeringNumber = Velbebex.Common.Types.Engineering.EngineeringNumber;

namespace Velbebex.GarraRio.Tests.ScopeDisplay
{
    /// <summary>
    /// Rulers on a graph (101 by 81 pixels over the made capture: a pixel a millisecond from -50 ms) and its
    /// text annotations.
    /// </summary>
    public class RulersAndAnnotationsTests
    {
        [Fact]
        public void TheRulersTool_PlacesRulersThatReadTheirPositionsAndDifferences_TheChannelsAtTheTimeRulers_AndThePhase()
        {
            using (var main = new MainWindowUnderTest())
            {
                Load(main.Model);
                main.ViewModel.ToolsPanel.Tools.OfType<RulersToolsPanelViewModel>().Single().PressButton.Execute(null);
                var rulers = Assert.IsType<RulersViewModel>(main.ViewModel.OptionsPanel.Panel.Options);
                var graph = rulers.Graph;
                graph.Size = new Size(101, 81);

                // The panel's buttons place the pairs; the signal rulers' buttons are the channels shown.
                rulers.AddTimeRulers.Execute(null);
                rulers.Set(RulerKind.Time, null, -0.010, 0.015);
                Assert.Equal(new[] { "A", "B" }, graph.ShownChannels.Select(channel => channel.Name));
                rulers.AddSignalRulers.Execute(graph.ShownChannels[0].Name);
                rulers.AddPhaseRulers.Execute(null);
                rulers.Set(RulerKind.Phase, null, -0.020, 0.020);
                rulers.PhaseOptions.Upper = new EngineeringNumber(720, null);

                var rows = rulers.Measurements;
                Assert.Equal(new[] { "Time", "Phase", "A", "A", "B" }, rows.Select(r => r.Name));
                var time = rows[0];
                Assert.Equal(0.025, time.Diff.Value, 6);
                Assert.Equal(40, time.Frequency.Value, 3);
                Assert.Equal(2400, time.Rpm, 1);
                Assert.Equal(new[] { 180f, 630f }, new[] { time.FirstPhase.Value, time.SecondPhase.Value });
                // The signal rulers start a third and two thirds up A's ±2 V; the readings give A and B at the times.
                Assert.Equal(new[] { -2 / 3f, 2 / 3f }, new[] { rows[2].First.Value, rows[2].Second.Value });
                Assert.Equal(new[] { -0.2f, 0.3f, 0.5f }, new[] { rows[3].First.Value, rows[3].Second.Value, rows[3].Diff.Value });
                Assert.Equal(0, rows[4].Diff.Value);

                // The first time ruler, at pixel 40, dragged to 70 (20 ms); typed beyond the buffer, it stops at its end.
                graph.MouseEvent.Execute(new MouseInput(At(41, 10), MouseButtons.None, 0));
                Assert.Equal(NorleFen.Drawing.Cursors.SizeWE, graph.Cursor);
                GraphTests.Drag(graph, At(41, 10), At(70, 10));
                Assert.Equal(0.020, rulers.Get(RulerKind.Time, null, 0).Value, 9);
                time.Second = new EngineeringNumber(1, null);
                Assert.Equal(0.050, rulers.Get(RulerKind.Time, null, 1).Value, 9);

                // A channel hidden from the graph takes its signal rulers and reading with it.
                graph.SetChannelShown("A", false);
                Assert.Equal(new[] { "Time", "Phase", "B" }, rows.Select(r => r.Name));
                rows[0].Remove.Execute(null);
                Assert.Equal(new[] { "Phase" }, rows.Select(r => r.Name));
                rulers.ClearRulers.Execute(null);
                Assert.True(rulers.IsEmpty);
            }
        }

        [Fact]
        public void ATextAnnotation_KeepsItsPlaceAsTheGraphIsResized_AndIsDeleted()
        {
            using (var graph = new GraphViewModel(Model(), ImmediateScheduler.Instance) { Size = new Size(200, 100) })
            {
                graph.AddTextAnnotation.Execute(At(50, 20));
                var annotation = Assert.Single(graph.TextAnnotations);
                annotation.Value = "Glitch";
                Assert.Equal((0.25, 0.2), (annotation.ProportionalX, annotation.ProportionalY));

                graph.ScaleFactorX = graph.ScaleFactorY = 2;
                graph.Size = new Size(800, 300);
                Assert.Equal((100.0, 30.0), annotation.Location);

                annotation.Delete.Execute(null);
                Assert.Empty(graph.TextAnnotations);
                Assert.True(annotation.IsDisposed);
            }
        }
    }
}
