/*
 * Runs the masks tool end to end. The test generates a mask from the capture shown and finds its
 * entry in the properties sheet. It exports and imports the mask through the file dialogs, counts
 * failures on new captures and checks the editor's drawing. main.Dialogs answers every file dialog
 * with the one file in the test's folder, so the export and the import use the same file.
 */
using System;
using System.Linq;
using Velbebex.Common.Types.Drawing;
using Velbebex.GarraRio.Tests.Dialogs;
using Velbebex.GarraRio.Tests.MainWindow;
using Velbebex.GarraRio.Tests.Measurements;
using Velbebex.ViewModels.Dialogs.File;
using Velbebex.ViewModels.Masks;
using Velbebex.ViewModels.MoreTools.ToolsPanel;
using Xunit;

namespace Velbebex.GarraRio.Tests.Masks
{
    public class MasksTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new class instance for every test and calls Dispose after it, so each test
        /// gets a fresh folder that is removed afterwards.
        /// </summary>
        private readonly TempFolder _folder = new TempFolder();

        public void Dispose()
        {
            _folder.Dispose();
        }

        [Fact]
        public void AMaskMadeFromAWaveform_ShowsInTheSheet_IsExportedAndImported_AndCountsTheWaveformsThatFailIt()
        {
            using (var main = new MainWindowUnderTest())
            {
                var dialogs = main.Dialogs;
                dialogs.User = DialogServiceStandIn.Picks(_folder.File("masks.mask"));
                main.Model.AddBuffer(TestWaveforms.Buffer(TestWaveforms.Sine(1000, 100, 1)));
                main.ViewModel.ToolsPanel.Tools.OfType<MasksToolsPanelViewModel>().Single().PressButton.Execute(null);
                var masks = Assert.IsType<MasksViewModel>(main.ViewModel.OptionsPanel.Panel.Options);
                var failed = 0;
                masks.MaskFailed += () => failed++;

                masks.Creator.Source = "A";
                masks.Creator.ValueMargin = 0.1;
                masks.Creator.GenerateCommand.Execute(null);
                var made = masks.Masks.Single();
                // The capture already held counts as one waveform tested against the mask made
                // from it, and that waveform passes.
                Assert.Equal((1, 0), (made.WaveformCount, made.FailureCount));

                // The sheet's masks entry holds the mask's lozenge and shows the masks' panel.
                var sheet = main.ViewModel.PropertiesSheet;
                var group = Assert.IsType<MaskGroupViewModel>(Assert.Single(sheet.MasksGroupProperties.Items));
                Assert.Same(made, Assert.Single(group.Masks));
                main.ViewModel.OptionsPanel.Close.Execute(null);
                group.ShowPanel.Execute(null);
                Assert.Same(masks, main.ViewModel.OptionsPanel.Panel.Options);

                // Exported to the file the save dialog names, and imported from the one the open dialog picks.
                masks.ExportCommand.Execute(null);
                // With its only mask removed, the sheet entry goes and Export is disabled, so the
                // import below can succeed only from the file already written.
                masks.Remove(made);
                Assert.Empty(sheet.MasksGroupProperties.Items);
                Assert.False(masks.ExportCommand.CanExecute(null));
                masks.ImportCommand.Execute(null);
                // Shown records each dialog in order: the save dialog from the export, then the
                // open dialog from the import.
                Assert.Equal(new[] { typeof(SelectFileSaveDialogViewModel<MaskViewModel>), typeof(OpenMaskFileDialogViewModel) }, dialogs.Shown.Select(dialog => dialog.GetType()));
                var loaded = masks.Masks.Single();
                Assert.Equal(made.Mask.Upper, loaded.Mask.Upper);
                Assert.Equal(made.Mask.Lower, loaded.Mask.Lower);
                Assert.Equal("A", loaded.Channel);

                // The same sine passes; 1.5 V rises above the mask and 0.5 V stays below its lower boundary.
                foreach (var amplitude in new[] { 1.0, 1.5, 0.5 })
                    main.Model.AddBuffer(TestWaveforms.Buffer(TestWaveforms.Sine(1000, 100, amplitude)));
                // There are four waveforms in all, the first capture plus these three, and two of
                // them fail; each failure also raises MaskFailed once.
                Assert.Equal((4, 2), (loaded.WaveformCount, loaded.FailureCount));
                Assert.Equal(2, failed);

                // The editor's graph draws the mask at the size the view asks for.
                masks.Graph.Size = new Size(40, 20);
                // At four bytes per pixel, 40 by 20 pixels give 3200 bytes; a nonzero byte shows
                // that something was drawn.
                Assert.Equal(40 * 20 * 4, masks.Graph.Image.GetPixelData().Length);
                Assert.Contains(masks.Graph.Image.GetPixelData(), value => value != 0);
            }
        }
    }
}
