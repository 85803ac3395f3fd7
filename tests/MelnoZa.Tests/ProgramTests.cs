using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace MelnoZa.Tests
{
    /// <summary>
    /// MelnoZa.exe started with a command line, as a user starts it, under Xvfb. No plug-in is in
    /// the build yet, so the program runs with its splash plug-in only.
    /// </summary>
    [Collection("MelnoZa runs")]
    public class ProgramTests
    {
        private static string[] ClickOk(Form dialog)
        {
            ProgramRun.Controls(dialog).OfType<Button>().Single(b => b.Name == "OkButton").PerformClick();
            return new string[0];
        }

        private static string[] DescribeAndClose(Form mainForm)
        {
            var menuStrip = (MenuStrip)ProgramRun.Controls(mainForm).Single(c => c is MenuStrip);
            var menus = menuStrip.Items.Cast<ToolStripItem>().Select(i => i.Name);
            var pluginArea = ProgramRun.Controls(mainForm).Single(c => c.Name == "PluginArea");
            var plugin = pluginArea.Controls.Cast<Control>().Single();
            var testsMenuItems = ((ToolStripMenuItem)menuStrip.Items["menuPlugins"]).DropDownItems.Count;
            var pluginButtons = pluginArea.Parent.Controls.OfType<Button>().Count();
            // With exactly one plug-in the program selects it at once instead of the splash.
            var expectedPlugin = pluginButtons == 1 ? plugin.GetType().Name : "MenuPlugin";
            var description = new[] { mainForm.Text, plugin.GetType().Name, string.Join(",", menus), testsMenuItems + " " + pluginButtons, expectedPlugin };
            mainForm.Close();
            return description;
        }

        [Fact]
        public void StartsToTheMainWindowAndClosesCleanly()
        {
            using (var run = new ProgramRun())
            {
                // First run: the usage-statistics dialog over the main window.
                run.OnForm("FirstRunDialog", ClickOk);
                var mainWindow = run.OnForm("MainForm", DescribeAndClose);

                Assert.Equal(0, run.WaitForExit());
                Assert.Equal(mainWindow[4], mainWindow[1]);
                // One Tests menu entry per plug-in button (none while no plug-in is built).
                var counts = mainWindow[3].Split(' ');
                Assert.Equal(counts[1], counts[0]);
                // Shut-down saved the preferences with the window state and the consent choice.
                var preferences = File.ReadAllText(run.UserDataFile("MelnoZa.Preferences"));
                Assert.Contains("windowstate", preferences);
                Assert.Contains("width", preferences);
            }
        }

        [Fact]
        public void UnknownTestNameStartsWithTheSplash()
        {
            using (var run = new ProgramRun("/T:NoSuchTest"))
            {
                run.OnForm("FirstRunDialog", ClickOk);
                var mainWindow = run.OnForm("MainForm", DescribeAndClose);

                Assert.Equal(0, run.WaitForExit());
                Assert.Equal(mainWindow[4], mainWindow[1]);
            }
        }

        [Fact]
        public void NotesFileGoesIntoTheTestNotes()
        {
            var notes = Path.Combine(Path.GetTempPath(), "notes-" + Guid.NewGuid().ToString("N") + ".txt");
            File.WriteAllText(notes, "Customer reports a rattle at 70 mph.");
            using (var run = new ProgramRun("/N:" + notes))
            {
                run.OnForm("FirstRunDialog", ClickOk);
                run.OnForm("MainForm", DescribeAndClose);

                Assert.Equal(0, run.WaitForExit());
                Assert.Contains("Customer reports a rattle at 70 mph.", File.ReadAllText(run.UserDataFile("MelnoZa.Preferences")));
            }
        }

        [Fact]
        public void AtfxConversionOfAFileThatIsNotTestDataExitsWithTheErrorCode()
        {
            var source = Path.Combine(Path.GetTempPath(), "source-" + Guid.NewGuid().ToString("N") + ".txt");
            File.WriteAllText(source, "not test data");
            using (var run = new ProgramRun("/ATFX", source, Path.Combine(Path.GetTempPath(), "out.atfx")))
            {
                // No window is shown and the run ends by itself with ApplicationError.
                Assert.Equal(1, run.WaitForExit());
            }
        }

        [Fact]
        public void FileNamedOnTheCommandLineIsLoadedWithNoScopeDriver()
        {
            // No driver family is usable here, so device enumeration never completes; the file is
            // still loaded, and a file that is not test data is reported.
            var file = Path.Combine(Path.GetTempPath(), "damaged-" + Guid.NewGuid().ToString("N") + ".pddata");
            File.WriteAllText(file, "not test data");
            using (var run = new ProgramRun(file))
            {
                var message = run.OnForm("MessageBoxForm", box =>
                {
                    var caption = box.Text;
                    box.Close();
                    return new[] { caption };
                });
                run.OnForm("FirstRunDialog", ClickOk);
                run.OnForm("MainForm", DescribeAndClose);

                Assert.Equal(0, run.WaitForExit());
                Assert.Equal("MelnoZa - File Load Error", message[0]);
                Assert.Contains("Unable to load the file " + file, File.ReadAllText(run.UserDataFile("trace.xml")));
            }
        }
    }

    [CollectionDefinition("MelnoZa runs", DisableParallelization = true)]
    public class MelnoZaRuns
    {
    }
}
