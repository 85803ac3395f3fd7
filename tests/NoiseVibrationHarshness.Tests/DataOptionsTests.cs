using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using NoiseVibrationHarshness.Gui;
using NoiseVibrationHarshness.Gui.NVHDatabase;
using Velbebex.Automotive.DSP.Spectrum;
using Xunit;
using Settings = NoiseVibrationHarshness.VibrationSettings.VibrationSettings;

namespace NoiseVibrationHarshness.Tests
{
    /// <summary>
    /// Options ▸ Advanced: the FFT, filter and feature choices made in the options dialog are kept in the
    /// plug-in's settings, written to CustomSettings.xml and read back at the next start.
    /// </summary>
    public class DataOptionsTests
    {
        private static IEnumerable<Control> All(Control parent) =>
            parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));

        public DataOptionsTests()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(Path.GetTempPath(), "nvh-data-" + Guid.NewGuid().ToString("N")));
        }

        [Fact]
        public void OptionsChosenInTheDialogAreSavedToCustomSettingsAndReadBack()
        {
            // AdvancedOptions.LoadXml reads the MaxFreqOfInterest feature, so this runs with the program's feature set.
            Assert.Equal(new[] { "FlatTop", "131072", "7", "True", "False", "40" }, DataEntryProgram.Run("options"));
        }

        internal static string[] ChooseSaveAndReadBack()
        {
            var settings = new Settings(new AftermarketFeatures());
            using (var dialog = new VibrationOptions(settings, null))
            {
                dialog.Show();
                var fft = All(dialog).OfType<FftOptions>().Single();
                var combos = All(fft).OfType<ComboBox>().ToArray();
                combos[0].SelectedItem = WindowType.FlatTop;
                combos[1].SelectedItem = 131072;
                All(fft).OfType<NumericUpDown>().Single().Value = 7;

                var filters = All(dialog).OfType<FilterOptions>().Single();
                var strip = All(filters).OfType<ToolStrip>().Single(s => s.Name == "_toolStripFilters");
                // A click on the tool strip raises ItemClicked (Mono's ToolStripItem.PerformClick does not).
                typeof(ToolStrip).GetMethod("OnItemClicked", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(strip, new object[] { new ToolStripItemClickedEventArgs(strip.Items["_lowPassButton"]) });
                All(filters).OfType<NumericUpDown>().Single(n => n.Name == "_lowFrequencyThreshold").Value = 40;

                All(dialog).OfType<Button>().Single(b => b.Name == "buttonOK").PerformClick();
            }

            // Written as the plug-in writes CustomSettings.xml after OK, and read back as it reads it at start.
            using (var writer = XmlWriter.Create(UserPath.CustomSettingsFilename))
            {
                writer.WriteStartElement("CustomSettings");
                settings.AdvancedOptions.SaveXML(writer);
                writer.WriteEndElement();
            }
            var document = new XmlDocument();
            document.Load(UserPath.CustomSettingsFilename);
            var read = new Settings(new AftermarketFeatures()).AdvancedOptions;
            read.LoadXml(document.SelectSingleNode("CustomSettings"));

            return new[]
            {
                read.Window.ToString(), read.FftCount.ToString(), read.HarmonicMarkerCount.ToString(),
                read.LowpassEnable.ToString(), read.HighpassEnable.ToString(), read.LowThreshold.ToString(),
            };
        }
    }
}
