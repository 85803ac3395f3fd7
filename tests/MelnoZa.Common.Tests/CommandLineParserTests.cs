/*
 * Runs the program's command-line parsing through EntryDomain.Run with "commandline" and the
 * arguments. The result is either '|'-separated fields or "error:" followed by an exit code name.
 * As used here, the fields are the file (0), the /T value (1), the notes file (2), the logging
 * level (3), the ATFX flag (4), the ATFX output path (5), and the CRASHUI and CRASHTHREAD flags (6
 * and 7). Each instance creates a temporary folder that Dispose deletes, and parallel runs are
 * disabled for the assembly.
 */
using System;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MelnoZa.Common.Tests
{
    /// <summary>
    /// The program's command line, parsed with this assembly as the entry assembly so the feature
    /// set it embeds (AtfxExportSupported) applies.
    /// </summary>
    public class CommandLineParserTests : IDisposable
    {
        /// <summary>
        /// Created in the field initialiser, so the folder exists before each test body runs.
        /// </summary>
        private readonly string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "mz-cmd-" + Guid.NewGuid().ToString("N"))).FullName;

        public void Dispose() => Directory.Delete(folder, true);

        [Fact]
        public void FilePluginNotesAndLogging()
        {
            string file = Path.Combine(folder, "test.pddata");
            // The content does not matter; the file exists so the path names a real file.
            File.WriteAllText(file, "x");

            string[] result = EntryDomain.Run("commandline", file, "/T:NVH", "/N:notes.txt", "/L:true").Split('|');

            Assert.Equal(file, result[0]);
            Assert.Equal("NVH", result[1]);
            Assert.Equal("notes.txt", result[2]);
            // /L:true shows up as the Verbose level.
            Assert.Equal("Verbose", result[3]);
            Assert.Equal("False", result[4]);
        }

        [Fact]
        public void NotesFile_GivenWithADrive_KeepsTheWholePath()
        {
            // The colon after the drive letter does not split the switch; the whole path after /N:
            // is kept.
            Assert.Equal(@"C:\notes\run.txt", EntryDomain.Run("commandline", @"/N:C:\notes\run.txt").Split('|')[2]);
        }

        [Fact]
        public void AtfxConversion_IntoAFolder_NamesTheOutputAfterTheSource()
        {
            string source = Path.Combine(folder, "run.pddata");
            File.WriteAllText(source, "x");

            string[] result = EntryDomain.Run("commandline", "/ATFX", source, folder).Split('|');

            Assert.Equal(source, result[0]);
            Assert.Equal("True", result[4]);
            // With a folder as the destination, the output takes the source's name with the .atfx
            // extension.
            Assert.Equal(Path.Combine(folder, "run.atfx"), result[5]);
        }

        [Fact]
        public void AtfxConversion_OntoAnExistingFile_FailsWithItsExitCode()
        {
            string source = Path.Combine(folder, "run.pddata");
            string destination = Path.Combine(folder, "taken.txt");
            File.WriteAllText(source, "x");
            File.WriteAllText(destination, "x");

            // An existing file as the destination returns the error string instead of fields.
            Assert.Equal("error:AtfxDestinationUnavailable", EntryDomain.Run("commandline", "/ATFX", source, destination));
        }

        [Fact]
        public void CrashSwitches_AreRecognised()
        {
            Assert.Equal("True|False", Tail(EntryDomain.Run("commandline", "/CRASHUI")));
            Assert.Equal("False|True", Tail(EntryDomain.Run("commandline", "/CRASHTHREAD")));
        }

        /// <summary>
        /// Joins fields 6 and 7, the two crash flags.
        /// </summary>
        private static string Tail(string result)
        {
            string[] parts = result.Split('|');
            return parts[6] + "|" + parts[7];
        }
    }
}
