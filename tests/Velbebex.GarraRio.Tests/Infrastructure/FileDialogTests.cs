/*
 * Sets up a recording dialog through the `FileDialogs` helpers and checks the options and filter
 * strings they write, for open, save and mask dialogs. Nothing is shown, so only the property
 * values count.
 */
using System.IO;
using NorleFen.UI;
using Velbebex.Common.Types.File;
using Velbebex.GarraRio.Gui;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;
using Xunit;

namespace Velbebex.GarraRio.Tests.Infrastructure
{
    /// <summary>
    /// The options and filters the file dialog adapters set through FileDialogs, as their callers set them.
    /// </summary>
    public class FileDialogTests
    {
        /// <summary>
        /// It only keeps whatever the helpers assign; `ShowDialog` returns `None` and `OpenFile`
        /// returns null, so no dialog ever appears.
        /// </summary>
        private sealed class Dialog : IOpenFileDialog
        {
            public bool AddExtension { get; set; }

            public bool CheckFileExists { get; set; }

            public bool CheckPathExists { get; set; }

            public string DefaultExt { get; set; }

            public bool DereferenceLinks { get; set; }

            public bool RestoreDirectory { get; set; }

            public string Title { get; set; }

            public bool ValidateNames { get; set; }

            public string FileName { get; set; }

            public string Filter { get; set; }

            public int FilterIndex { get; set; }

            public string InitialDirectory { get; set; }

            public bool Multiselect { get; set; }

            public bool ShowReadOnly { get; set; }

            public Stream OpenFile() => null;

            public DialogResults ShowDialog() => DialogResults.None;

            public DialogResults ShowDialog(object owner) => DialogResults.None;
        }

        [Fact]
        public void OpenAndSaveDialogsOfferCapturesThenWhatTheirCallerAdds()
        {
            // AppStartup's registrations give the dialogs' localizer.
            if (!VelbebexIoC.Default.IsRegistered<Localizer>())
                VelbebexIoC.Default.Register<Localizer>();

            // OpenFileDialogBase
            var open = new Dialog();
            // Common options go on first and the open options after; a null filter gets the
            // default list of capture and setup files.
            FileDialogs.SetCommonOptions(open);
            FileDialogs.SetOpenOptions(open, null);
            // All three checks must hold together: the file must exist, the path must exist, and
            // the extension is added.
            Assert.True(open.CheckFileExists && open.CheckPathExists && open.AddExtension);
            Assert.Equal("GarraRio capture (*.pssx)|*.pssx|GarraRio setup (*.pssettings)|*.pssettings", open.Filter);

            // MeasurementsLoggingSaveDialog's (SaveFilters)7
            var save = new Dialog();
            // This filter set gives capture, CSV and all-files entries in that order, with `.pssx`
            // as the default extension and the folder passed in as the starting directory.
            FileDialogs.SetSaveOptions(save, (SaveFilters)7, "/data");
            Assert.Equal("GarraRio capture (*.pssx)|*.pssx|Comma-separated values (*.csv)|*.csv|All files (*.*)|*.*", save.Filter);
            Assert.Equal(".pssx", save.DefaultExt);
            Assert.Equal("/data", save.InitialDirectory);

            // OpenMaskFileDialog, and a filter that SelectFileOpenDialog's view model gives as it is
            var masks = new Dialog();
            FileDialogs.SetOpenMasksTemplateOptions(masks);
            // The masks template dialog offers a single catch-all entry.
            Assert.Equal("Masks (*.*)|*.*", masks.Filter);
            var text = new Dialog();
            FileDialogs.SetOpenOptions(text, "Text (*.txt)|*.txt");
            // A filter supplied by the caller replaces the default list outright rather than being
            // added to it.
            Assert.Equal("Text (*.txt)|*.txt", text.Filter);
        }
    }
}
