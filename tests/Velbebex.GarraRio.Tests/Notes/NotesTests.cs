/*
 * Checks that notes belong to the capture a device controller shows. Text typed with no capture is
 * dropped, text typed after one survives a save to a .pssx file and a load into a fresh
 * controller, and the next capture clears it.
 */
using System;
using Velbebex.GarraRio.Reactive.SaveLoad;
using Velbebex.GarraRio.Tests.Measurements;
using Velbebex.Helpers.Files;
using Velbebex.ViewModels.Notes;
using Xunit;

namespace Velbebex.GarraRio.Tests.Notes
{
    public class NotesTests : IDisposable
    {
        private readonly TempFolder _folder = new TempFolder();

        public void Dispose()
        {
            _folder.Dispose();
        }

        [Fact]
        public void NotesAreKeptWithTheCapture_AndSavedInItsFile()
        {
            // The text holds a real line break, Windows path backslashes and a literal
            // backslash-n, so the round trip must keep each of them exactly as typed.
            const string text = "Injector 2, idle\nC:\\logs\\run 1 \\n stays";
            var controller = new DeviceController();
            var notes = new NotesViewModel(controller);
            notes.Text = "no capture yet";
            Assert.Equal(string.Empty, notes.Text);
            controller.ScopeModel.AddBuffer(TestWaveforms.Buffer(TestWaveforms.Sine(100, 50, 1)));
            notes.Text = text;
            controller.Reactive.Saver.Save(_folder.File("notes.pssx"), new FileSaveOptions { FileType = GarraRioFileType.Pssx });

            var opened = new DeviceController();
            var openedNotes = new NotesViewModel(opened);
            var fileType = GarraRioFileType.NoType;
            // LoadFile returns true on success and sets fileType through ref; the notes view
            // model, made before the load, already shows the loaded text.
            Assert.True(opened.Reactive.Loader.LoadFile(LoadFileSettings.CreateFromProgress(_folder.File("notes.pssx"), true), ref fileType, true));
            Assert.Equal(text, openedNotes.Text);

            // A new capture on the device starts without notes.
            opened.ScopeModel.AddBuffer(TestWaveforms.Buffer(TestWaveforms.Sine(100, 50, 1)));
            Assert.Equal(string.Empty, openedNotes.Text);
        }
    }
}
