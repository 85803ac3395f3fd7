/*
 * Covers settings that outlive a run and the options dialog. Preferences are saved by one
 * application domain running EntryProgram and read back by later ones, with XDG_DATA_HOME pointed
 * at a throw-away folder and restored afterwards. The dialog tests build an OptionsForm over bool,
 * int, string or enum options, show it and edit its controls. They then click OK and check that
 * the edits reach the option objects. A car model option is checked to resolve its name within the
 * make its make option holds.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using MelnoZa.Common.Interfaces;
using MelnoZa.Common.Options;
using Velbebex;
using Velbebex.Common;
using Xunit;

namespace MelnoZa.Common.Tests
{
    public class PreferencesAndOptionsTests
    {
        [Fact]
        public void Preferences_AreSaved_AndLoadedByTheNextRun()
        {
            // A unique folder per run, so earlier saved preferences cannot satisfy the reads.
            string home = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "mz-prefs-" + Guid.NewGuid().ToString("N"))).FullName;
            string previous = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", home);
            try
            {
                // Each run is a new application domain with this assembly as the program, so the
                // second reads what the first saved in the user's data folder.
                Assert.Equal("saved", EntryDomain.Run("save-preferences", "Acme Garage", "2019"));

                Assert.Equal("Acme Garage", EntryDomain.Run("preference", "user.company"));
                Assert.Equal("2019", EntryDomain.Run("preference", "vehicle.year"));
                // The first run set ShowWarningOnNewTestSelection to false, and the next run reads
                // it back under this key.
                Assert.Equal("false", EntryDomain.Run("preference", "user.showselectingnewtestwarning__dnsad"));
            }
            finally
            {
                Environment.SetEnvironmentVariable("XDG_DATA_HOME", previous);
                Directory.Delete(home, true);
            }
        }

        [Fact]
        public void OptionsDialog_ShowsEachOption_AndReturnsTheEditedValues()
        {
            var flag = new BoolOption("Flag", false);
            var count = new IntOption("Count", 3, 0, 10);
            using (var form = new OptionsForm("Options", new Option[] { flag, count }))
            {
                form.Show();
                // Lets queued window messages run before the controls are searched.
                Application.DoEvents();
                var controls = Descendants(form).ToList();
                Assert.Contains(controls.OfType<Label>(), l => l.Text.StartsWith("Flag"));
                // The int option is shown as text in the form's only TextBox, and the bool option
                // as its only CheckBox.
                Assert.Equal("3", controls.OfType<TextBox>().Single().Text);

                controls.OfType<CheckBox>().Single().Checked = true;
                // The OK button is found by its resource caption, not by a fixed string.
                controls.OfType<Button>().Single(b => b.Text == Properties.Resources.Caption_Ok).PerformClick();

                Assert.Equal(DialogResult.OK, form.DialogResult);
                // The check is applied to the option only through the OK click.
                Assert.Equal(true, flag.Value);
            }
        }

        [Fact]
        public void OptionsDialog_KeepsTextTypedIntoAStringOption()
        {
            var year = new StringOption("Year", "2019");
            using (var form = new OptionsForm("Options", new Option[] { year }))
            {
                form.Show();
                Application.DoEvents();
                Descendants(form).OfType<TextBox>().Single().Text = "2021";
                Descendants(form).OfType<Button>().Single(b => b.Text == Properties.Resources.Caption_Ok).PerformClick();

                Assert.Equal("2021", year.Value);
            }
        }

        [Fact]
        public void OptionsDialog_ShowsAnEnumOptionsValue_AndKeepsTheEntryChosen()
        {
            var day = new EnumOption<DayOfWeek>("Day", DayOfWeek.Monday) { Value = DayOfWeek.Tuesday };
            using (var form = new OptionsForm("Options", new Option[] { day }))
            {
                form.Show();
                Application.DoEvents();
                var combo = Descendants(form).OfType<ComboBox>().Single();
                // The combo shows the option's current value, Tuesday, not the Monday given at
                // construction.
                Assert.Equal("Tuesday", combo.Text);

                // The entry is chosen by its name as a string, and OK turns it back into the enum
                // value.
                combo.SelectedItem = "Friday";
                Descendants(form).OfType<Button>().Single(b => b.Text == Properties.Resources.Caption_Ok).PerformClick();

                Assert.Equal(DayOfWeek.Friday, day.Value);
            }
        }

        [Fact]
        public void ModelOption_TakesAModelNameWithinTheMakeItsMakeOptionAlreadyHolds()
        {
            VehicleLibrary.Make make = VehicleLibrary.Makes.Create("Optionmake");
            // The model name is looked up within the make held by the make option, here the one
            // just created.
            var model = new CarModelOption(new CarMakeOption(make)) { Value = "Optionmodel" };

            Assert.Equal("Optionmake", ((VehicleLibrary.Model)model.Value).Make.Name);
            Assert.Equal("Optionmodel", ((VehicleLibrary.Model)model.Value).Name);
        }

        /// <summary>
        /// Walks the control tree depth first, each control before its children, so nested controls
        /// are found too.
        /// </summary>
        private static IEnumerable<Control> Descendants(Control control) =>
            control.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(Descendants(c)));
    }
}
