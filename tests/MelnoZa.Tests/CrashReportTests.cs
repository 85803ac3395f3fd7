using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace MelnoZa.Tests
{
    /// <summary>
    /// The crash report a user saves from the crash dialog, after the test exception of /CRASHUI.
    /// </summary>
    [Collection("MelnoZa runs")]
    public class CrashReportTests
    {
        private static string[] ClickOk(Form dialog)
        {
            ProgramRun.Controls(dialog).OfType<Button>().Single(b => b.Name == "OkButton").PerformClick();
            return new string[0];
        }

        [Fact]
        public void CrashUi_ShowsTheCrashDialog_AndSavesTheReportWithTheTrace()
        {
            using (var run = new ProgramRun("/CRASHUI"))
            {
                run.OnForm("FirstRunDialog", ClickOk);
                var text = run.OnForm("MelnozaExceptionPrimaryDialog", d =>
                {
                    var controls = ProgramRun.Controls(d).ToList();
                    // No restart: the test ends the program.
                    controls.OfType<CheckBox>().Single(c => c.Name == "_restartCheckBox").Checked = false;
                    controls.OfType<TextBox>().Single(c => c.Name == "_additionalInfoTextBox").Text = "Started with /CRASHUI.";
                    // Save opens the save-file dialog, a modal one, so it is clicked after this call returns.
                    var save = controls.OfType<Button>().Single(c => c.Name == "_saveToFileButton");
                    d.BeginInvoke(new MethodInvoker(save.PerformClick));
                    return new[] { d.Text };
                });
                // Mono's save-file dialog: the file name box, then Save; the report goes into the
                // run's data folder (LocalApplicationData).
                run.OnForm("DialogForm", f =>
                {
                    var name = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Report.zip");
                    ProgramRun.Controls(f).OfType<ComboBox>().Single(c => c.Text.StartsWith("Report_")).Text = name;
                    ((Button)f.AcceptButton).PerformClick();
                    return new string[0];
                });

                Assert.Equal(0, run.WaitForExit());
                Assert.Equal("MelnoZa", text[0]);

                using (var zip = ZipFile.OpenRead(Path.Combine(run.DataFolder, "Report.zip")))
                {
                    Assert.Contains(zip.Entries, e => e.Name == "trace.xml" && e.Length > 0);
                    using (var readme = new StreamReader(zip.GetEntry("readme.txt").Open()))
                    {
                        var content = readme.ReadToEnd();
                        Assert.Contains("Test Thread Exception", content);
                        Assert.Contains("Started with /CRASHUI.", content);
                    }
                }
            }
        }
    }
}
