/*
 * Checks that the open dialog hands all its chosen file names to the owner's callback, and that
 * the folder dialog reports only a folder that exists.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Velbebex.Helpers.Files;
using Velbebex.ViewModels.Dialogs.File;
using Xunit;

namespace Velbebex.GarraRio.Tests.Dialogs
{
    public class FileDialogTests
    {
        [Fact]
        public void FileDialogs_HandTheFilesChosenToTheOwner_TheFolderDialogOnlyAnExistingFolder()
        {
            IReadOnlyList<string> chosen = null;
            var open = new SelectFileOpenDialogViewModel("/tmp", null, true, files => chosen = files);
            open.FileNames = new[] { "/tmp/a.pssx", "/tmp/b.pssx" };
            var done = new TaskCompletionSource<bool>();
            // The TaskCompletionSource passed to Execute is completed with true once the files are
            // handed over.
            open.Execute.Execute(done);
            Assert.Equal(new[] { "/tmp/a.pssx", "/tmp/b.pssx" }, chosen);
            Assert.True(done.Task.Result);

            using (var folder = new TempFolder())
            {
                var picked = new List<string>();
                var browser = new FolderBrowserDialogViewModel(folder.File("missing"), "capture", new[] { GarraRioFileType.Pssx, GarraRioFileType.Csv }, dialog => picked.Add(dialog.FolderName));
                // The folder does not exist, so this Execute reports nothing; once FolderName
                // points at a real folder, the second one does.
                browser.Execute.Execute(null);
                browser.FolderName = folder.Path;
                browser.Execute.Execute(null);
                Assert.Equal(new[] { folder.Path }, picked);
            }
        }
    }
}
