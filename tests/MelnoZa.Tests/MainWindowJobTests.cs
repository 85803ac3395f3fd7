/*
 * Drives the running program through ProgramRun: each test queues handlers with OnForm, keyed by
 * form name in the order those forms are expected to appear. A handler acts on the form and
 * returns strings that the test reads after WaitForExit, once the program has ended. Every test
 * ends by closing MainForm, so the program exits with code 0. The shared xUnit collection keeps
 * these tests from running in parallel with each other.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace MelnoZa.Tests
{
    /// <summary>
    /// Jobs a user starts from the main window's menus, each through the program as it runs.
    /// </summary>
    [Collection("MelnoZa runs")]
    public class MainWindowJobTests
    {
        /// <summary>
        /// Presses the button named OkButton; there is nothing to report, so the result is empty.
        /// </summary>
        private static string[] ClickOk(Form dialog)
        {
            ProgramRun.Controls(dialog).OfType<Button>().Single(b => b.Name == "OkButton").PerformClick();
            return new string[0];
        }

        /// <summary>Clicks a menu item after the call returns, as a dialog it opens is modal.</summary>
        private static void ClickMenu(Form mainForm, string menu, string item)
        {
            // The menu strip is found by type among all of the form's controls.
            var strip = (MenuStrip)ProgramRun.Controls(mainForm).Single(c => c is MenuStrip);
            // Items and DropDownItems are indexed by item name and return null for a missing name,
            // so a renamed menu fails here with an exception instead of clicking nothing.
            var menuItem = ((ToolStripMenuItem)strip.Items[menu]).DropDownItems[item];
            mainForm.BeginInvoke(new MethodInvoker(menuItem.PerformClick));
        }

        private static string[] Close(Form form)
        {
            form.Close();
            return new string[0];
        }

        /// <summary>
        /// Single throws when no control, or more than one, carries the name.
        /// </summary>
        private static T Find<T>(Form form, string name) where T : Control =>
            (T)ProgramRun.Controls(form).Single(c => c.Name == name);

        [Fact]
        public void VehicleDetailsEnteredByHandAreKeptWithTheTest()
        {
            using (var run = new ProgramRun())
            {
                run.OnForm("FirstRunDialog", ClickOk);
                run.OnForm("MainForm", f => { ClickMenu(f, "menuView", "menuViewDetails"); return new string[0]; });
                var source = run.OnForm("DetailsForm", d =>
                {
                    Find<TextBox>(d, "yearTextBox").Text = "2015";
                    Find<TextBox>(d, "idTextBox").Text = "1HGCM82633A004352";
                    Find<TextBox>(d, "notesTextBox").Text = "Front left wheel bearing noise.";
                    // The id source label is read before OK is pressed.
                    var label = Find<Label>(d, "idSourceLabel").Text;
                    Find<Button>(d, "okButton").PerformClick();
                    return new[] { label };
                });
                run.OnForm("MainForm", Close);

                Assert.Equal(0, run.WaitForExit());
                // An id typed into the form is labelled as manually entered.
                Assert.Equal("This ID was manually entered.", source[0]);
                // The preferences file in the run's user data folder holds year and id as
                // elements; the notes only have to appear somewhere in it.
                var preferences = File.ReadAllText(run.UserDataFile("MelnoZa.Preferences"));
                Assert.Contains("<vehicle.year>2015</vehicle.year>", preferences);
                Assert.Contains("<vehicle.id>1HGCM82633A004352</vehicle.id>", preferences);
                Assert.Contains("Front left wheel bearing noise.", preferences);
            }
        }

        [Fact]
        public void VinReadOverObdIsMarkedUntilItIsEdited()
        {
            using (var run = new ProgramRun())
            {
                run.OnForm("FirstRunDialog", ClickOk);
                var marks = run.OnForm("MainForm", f =>
                {
                    // The details form is created inside the MainForm handler and never shown; its
                    // properties and label are driven from code.
                    using (var details = new DetailsForm())
                    {
                        details.VehicleIdFromPreviouslyAttachedObd = "WVWZZZ1JZXW000001";
                        // The id equals the one from the previously attached OBD, so it is marked
                        // as read over OBD: "True This VIN was read via OBD.".
                        details.VehicleId = "WVWZZZ1JZXW000001";
                        var read = details.VehicleIdCameFromObd + " " + Find<Label>(details, "idSourceLabel").Text;
                        // A different id clears the mark and the label switches: "False This ID
                        // was manually entered.".
                        details.VehicleId = "WVWZZZ1JZXW000002";
                        var edited = details.VehicleIdCameFromObd + " " + Find<Label>(details, "idSourceLabel").Text;
                        // Closing the main form ends the program; the returned strings are read
                        // after WaitForExit.
                        f.Close();
                        return new[] { read, edited };
                    }
                });

                Assert.Equal(0, run.WaitForExit());
                Assert.Equal("True This VIN was read via OBD.", marks[0]);
                Assert.Equal("False This ID was manually entered.", marks[1]);
            }
        }

        [Fact]
        public void AboutBoxShowsTheVersionAndTheDrivers()
        {
            using (var run = new ProgramRun())
            {
                run.OnForm("FirstRunDialog", ClickOk);
                run.OnForm("MainForm", f => { ClickMenu(f, "menuHelp", "menuHelpAbout"); return new string[0]; });
                var about = run.OnForm("AboutForm", a =>
                {
                    // The title and description are captured before the about box closes.
                    var text = new[] { a.Text, Find<TextBox>(a, "textBoxDescription").Text };
                    a.Close();
                    return text;
                });
                run.OnForm("MainForm", Close);

                Assert.Equal(0, run.WaitForExit());
                Assert.Equal("About MelnoZa", about[0]);
                // Contains rather than equality, since the description holds more than the version
                // line.
                Assert.Contains("Version: 1.0.0", about[1]);
                Assert.Contains("Drivers:", about[1]);
            }
        }
            [Fact]
        public void PreferencesEnteredAreSaved()
        {
            using (var run = new ProgramRun())
            {
                run.OnForm("FirstRunDialog", ClickOk);
                // Opens the preferences dialog from the File menu; the next handler fills it once
                // it appears.
                run.OnForm("MainForm", f => { ClickMenu(f, "menuFile", "menuFilePreferences"); return new string[0]; });
                run.OnForm("PreferencesForm", p =>
                {
                    Find<TextBox>(p, "_textBoxCompany").Text = "Acme Garage";
                    Find<TextBox>(p, "_textBoxTelephone").Text = "01234 567890";
                    Find<Button>(p, "_okButton").PerformClick();
                    return new string[0];
                });
                run.OnForm("MainForm", Close);

                Assert.Equal(0, run.WaitForExit());
                var preferences = File.ReadAllText(run.UserDataFile("MelnoZa.Preferences"));
                Assert.Contains("<user.company>Acme Garage</user.company>", preferences);
                // Both typed values reach the preferences file as elements named after their keys.
                Assert.Contains("<user.telephone>01234 567890</user.telephone>", preferences);
            }
        }
    }
}
