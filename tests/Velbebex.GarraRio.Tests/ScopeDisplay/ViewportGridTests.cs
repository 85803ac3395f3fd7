/*
 * Tests the main viewport grid and its options panel. Views are added into a grid that grows,
 * layouts are chosen, empty cells are refilled and views are closed. Other tests check which
 * splitters a viewport yields to, the channels each graph draws, and views torn off into their own
 * windows and docked back. The last test covers the utility views the program opens from tools,
 * measurements, masks, decoders and the signal generator. Most tests build the grid on the
 * immediate scheduler with the made captures, or a whole main window, and check member names,
 * order, types and locations.
 */
using System;
using System.Linq;
using System.Reactive.Concurrency;
using NorleFen.Viewports.Enums;
using Velbebex.Common.Types.Drawing;
using Velbebex.Common.Types.Views;
using Velbebex.GarraRio.Masks;
using Velbebex.GarraRio.Tests.MainWindow;
using Velbebex.Measurements;
using Velbebex.Services.Helpers;
using Velbebex.ViewModels.MoreTools.ToolsPanel;
using Velbebex.ViewModels.Viewports;
using Velbebex.ViewModels.Viewports.GraphMember;
using Velbebex.ViewModels.Viewports.MainViewportGrid;
using Xunit;

namespace Velbebex.GarraRio.Tests.ScopeDisplay
{
    /// <summary>
    /// The viewport grid: views added, a layout chosen, views closed, torn off and docked; the channels each
    /// graph shows; and the utility views, opened where the program opens them.
    /// </summary>
    public class ViewportGridTests
    {
        [Fact]
        public void TheGrid_GrowsAsViewsAreAdded_TakesTheLayoutChosen_AndShrinksAsViewsClose()
        {
            using (var display = new MainViewportGridViewModel(MadeCaptures.Model(), ImmediateScheduler.Instance))
            using (var options = new ViewportsOptionsViewModel(display))
            {
                var grid = display.MainGrid;
                // Adding a second graph makes a 1 by 2 grid, names the graph with the next number
                // and selects it.
                display.AddView.Execute(ViewportMemberType.Graph);
                Assert.Equal((1, 2), (grid.Columns, grid.Rows));
                Assert.Equal("Scope 2", display.SelectedGraph.Name);
                grid.Members[0].SelectCommand.Execute(null);
                Assert.Equal("Scope 1", display.SelectedGraph.Name);
                // The navigator is first added through the options panel; the AddView that
                // follows, for the same type, tests the duplicate case.
                options.AddViews.Single(add => add.Type == ViewportMemberType.ThumbnailViewer).Add.Execute(null);
                display.AddView.Execute(ViewportMemberType.ThumbnailViewer);

                // The navigator asked for again is brought forward, not added twice.
                Assert.Equal(new[] { "Scope 1", "Scope 2", "Navigator" }, grid.Members.Select(m => m.Name));
                Assert.True(grid.Members[2].IsByTypeSelected);
                // The three members fill a 2 by 2 grid row by row, leaving the fourth cell empty,
                // with one horizontal splitter halfway.
                Assert.Equal(new[] { (0, 0), (1, 0), (0, 1) }, grid.Viewports.Select(v => (v.Location.X, v.Location.Y)));
                Assert.Equal(0.5, Assert.Single(grid.HorizontalSplitters).AxisRatioValue);

                // Choosing the 3 x 1 layout puts the three views in one row, split at thirds, with
                // no vertical splitter, and marks that layout as selected.
                options.Layouts.Single(l => l.Name == "3 x 1").Select.Execute(null);
                Assert.Equal(new[] { 0, 1, 2 }, grid.Viewports.Select(v => v.Location.X));
                Assert.Equal(new[] { 1 / 3.0, 2 / 3.0 }, grid.HorizontalSplitters.Select(s => s.AxisRatioValue));
                Assert.Empty(grid.VerticalSplitters);
                Assert.Equal("3 x 1", options.Layouts.Single(l => l.IsSelected).Name);

                // An empty cell gets a new graph, named with the lowest number free; extra views join the last cell.
                grid.Members[1].CloseCommand.Execute(null);
                grid.SetLayout(2, 2);
                Assert.Equal(new[] { "Scope 1", "Navigator", "Scope 2", "Scope 3" }, grid.Members.Select(m => m.Name));
                grid.SetLayout(1, 1);
                var viewport = Assert.Single(grid.Viewports);
                Assert.Equal(4, viewport.MemberHeaders.Count);

                // Closing a view from the options panel's list removes it from the grid too, and a
                // 5 by 1 layout is refused.
                options.Views[0].Close.Execute(null);
                Assert.Equal(new[] { "Navigator", "Scope 2", "Scope 3" }, options.Views.Select(v => v.Name));
                Assert.Throws<ArgumentOutOfRangeException>(() => grid.SetLayout(5, 1));
            }
        }

        [Fact]
        public void AViewportGivesWayToTheSplittersOnItsSides_AndOnlyThose()
        {
            // A 2 x 2 grid of three viewports (the fourth cell empty): one splitter a way, index 1, right across the grid.
            int[] rows = { 0, 0, 1 }, columns = { 0, 1, 0 }, splitter = { 1 };
            // Each tuple is (above, below, left, right) for viewport i, asked with its own row or
            // column, all the viewports' rows or columns, and the splitter list.
            var sides = Enumerable.Range(0, 3).Select(i => (
                ViewportSplitterHelper.IsSplitterAbove(rows[i], rows, splitter), ViewportSplitterHelper.IsSplitterBelow(rows[i], rows, splitter),
                ViewportSplitterHelper.IsSplitterToLeft(columns[i], columns, splitter), ViewportSplitterHelper.IsSplitterToRight(columns[i], columns, splitter)));
            // Top-row viewports have the splitter below them and the bottom one above; column 0
            // has it to its right and column 1 to its left. None has one on an outer side.
            Assert.Equal(new[] { (false, true, false, true), (false, true, true, false), (true, false, false, true) }, sides);
        }

        [Fact]
        public void EachGraph_ShowsTheChannelsChosenForIt_InTheViewportsPanel()
        {
            using (var main = new MainWindowUnderTest())
            {
                MadeCaptures.Load(main.Model);
                var display = main.ViewModel.MainViewportGrid;
                display.AddView.Execute(ViewportMemberType.Graph);
                // Pressing the Viewports tool opens its options, with one entry per view; Views[1]
                // is the graph just added.
                main.ViewModel.ToolsPanel.Tools.OfType<ViewportsToolsPanelViewModel>().Single().PressButton.Execute(null);
                var views = Assert.IsType<ViewportsOptionsViewModel>(main.ViewModel.OptionsPanel.Panel.Options).Views;
                var headers = display.MainGrid.Members.Cast<GraphMemberHeaderViewModel>().ToList();
                var toggles = views[1].ViewChannels.Channels;
                // Only the first two channels, A and B, can be chosen; C and D are listed but
                // unavailable.
                Assert.Equal(new[] { true, true, false, false }, toggles.Select(t => t.IsAvailable));

                // Unchecking B changes only the second graph. The first still draws B, the second
                // draws and lists A alone, and the toggle stays off.
                toggles.Single(t => t.Name == "B").IsChecked = false;
                foreach (var header in headers)
                    header.Graph.Size = new Size(101, 81);

                Assert.True(MadeCaptures.PixelsOf(headers[0].Graph.Image, "B") > 50);
                Assert.Equal(0, MadeCaptures.PixelsOf(headers[1].Graph.Image, "B"));
                Assert.True(MadeCaptures.PixelsOf(headers[1].Graph.Image, "A") > 50);
                Assert.Equal(new[] { "A" }, headers[1].Graph.ShownChannels.Select(c => c.Name));
                Assert.False(toggles.Single(t => t.Name == "B").IsChecked);
            }
        }

        [Fact]
        public void AViewTornOff_GoesBackWhenItsWindowCloses_AndADroppedView_DocksBesideOrAmongTheTabs()
        {
            using (var display = new MainViewportGridViewModel(MadeCaptures.Model(), ImmediateScheduler.Instance))
            {
                var main = display.MainGrid;
                var first = main.Members[0];
                // The only member cannot be torn off; a second one, shown with Show, can.
                Assert.False(first.TearCommand.CanExecute(null));
                var second = display.Show(ViewportMemberType.Graph);
                second.TearCommand.Execute(null);

                // Tearing moves the member into a new utility grid, the second in ViewportGrids;
                // closing that window removes the grid and puts the member back after the first.
                var window = display.ViewportGrids[1];
                Assert.True(window.IsUtilityViewportGrid);
                Assert.Same(second, Assert.Single(window.Members));
                window.CloseGrid.Execute(null);
                Assert.Single(display.ViewportGrids);
                Assert.Equal(new[] { first, second }, main.Members);

                // Dragged onto the first viewport's left glyph: a viewport of its own before it; then onto its centre.
                second.DockCommand.Execute(null);
                main.Viewports[0].DockCommand.Execute(new DockingRequest(second.MemberId, DockPosition.Left));
                Assert.Equal(new[] { second, first }, main.Members);
                second.DockCommand.Execute(null);
                main.Viewports[0].DockCommand.Execute(new DockingRequest(second.MemberId, DockPosition.Center));
                // Docked in the centre, both members share one viewport as tabs; the one dropped
                // is selected and the other's body is hidden.
                Assert.Equal(new[] { first, second }, Assert.Single(main.Viewports).MemberHeaders);
                Assert.True(second.IsSelected);
                Assert.False(first.Body.IsVisible);
            }
        }

        [Fact]
        public void TheUtilityViews_OpenByTheirTools_OrAsAMeasurementAMaskOrADecoderIsAddedOrTheArbitraryWaveChosen_EachKindOnce_ATableADecoder()
        {
            using (var main = new MainWindowUnderTest())
            {
                // As the start registers them: the localizer, the synchronizer, the tables' backends.
                Velbebex.ViewModels.Bootstrap.RegisterFundamentalTypes();
                // The synchronizer runs on immediate schedulers, so the views respond within each
                // call.
                Velbebex.MVVM.IoC.VelbebexIoC.Default.Register<Velbebex.MVVM.Interfaces.ISynchronizer, Velbebex.MVVM.Base.Synchronizer>()
                    .Factory(type => new Velbebex.MVVM.Base.Synchronizer(ImmediateScheduler.Instance, ImmediateScheduler.Instance, Velbebex.ViewModels.Bootstrap.SynchronizedExceptionHandler, 0));
                // The tables' backends come from the serial decoding tests' store.
                Velbebex.MVVM.IoC.VelbebexIoC.Default.Register<NorleFen.Table.ITableBackendStore, SerialDecoding.SerialDecodingTests.Tables>()
                    .Factory(type => new SerialDecoding.SerialDecodingTests.Tables());
                var window = main.ViewModel;
                // Each area's view model as its registration gives it to the program.
                T Resolved<T>() => Velbebex.MVVM.IoC.VelbebexIoC.Default.Resolve<T>();
                var measurements = Resolved<Velbebex.ViewModels.Measurements.MeasurementsViewModel>();
                var masks = Resolved<Velbebex.ViewModels.Masks.MasksViewModel>();
                // Notes is pressed twice, once in the loop and once after it, to check that its
                // view opens only once; the two measurements below check the same for their view.
                foreach (var tool in window.ToolsPanel.Tools.Where(tool => tool.Key == "Notes" || tool.Key == "ChannelLabels"))
                    tool.PressButton.Execute(null);
                main.Press("Notes");
                measurements.Add(MeasurementType.Frequency);
                measurements.Add(MeasurementType.Maximum);
                masks.Add(new Mask("Mask 1", "A", new[] { new MaskPoint(0, 1), new MaskPoint(1, 1) }, new[] { new MaskPoint(0, -1), new MaskPoint(1, -1) }));
                var wizard = window.SerialDecoding;
                // Each decoder chosen and finished adds its own table, so two decoders give two
                // SerialDecodingTable members.
                foreach (var decoder in new[] { "RS232/UART", "CAN High" })
                {
                    wizard.Decoders.Decoders.Single(choice => choice.Name == decoder).Choose.Execute(null);
                    wizard.Finish.Execute(null);
                }

                var generator = Velbebex.MVVM.IoC.VelbebexIoC.Default.Resolve<Velbebex.ViewModels.SignalGenerator.SignalGeneratorOptionsViewModel>();
                // Choosing the arbitrary wave type opens the Awg view.
                generator.WaveType = Velbebex.GarraRio.Reactive.SignalGenerator.SignalGeneratorWaveType.Arbitrary;

                // The first member is the grid's own graph; the rest are the utility views, in the
                // order they were opened.
                var members = window.MainViewportGrid.Members;
                Assert.Equal(new[]
                {
                    ViewportMemberType.Graph, ViewportMemberType.ChannelLabels, ViewportMemberType.Notes, ViewportMemberType.Measurements,
                    ViewportMemberType.Masks, ViewportMemberType.SerialDecodingTable, ViewportMemberType.SerialDecodingTable, ViewportMemberType.Awg
                }, members.Select(member => member.MemberType).ToArray());
                // Each utility view's body holds the very instance its area's view model resolves
                // to or exposes.
                Assert.Equal(new object[]
                {
                    Resolved<Velbebex.ViewModels.ChannelOptions.ChannelOptionsPanelViewModel>().ChannelLabels, Resolved<Velbebex.ViewModels.Notes.NotesViewModel>(),
                    measurements.MainGrid, masks, wizard.Tables[0], wizard.Tables[1], Resolved<Velbebex.ViewModels.Awg.AwgViewModel>()
                }, members.Skip(1).Select(member => member.Body.MemberContent));
            }
        }
    }
}
