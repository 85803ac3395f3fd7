using System.Globalization;
using System.IO;
using System.Xml;
using NoiseVibrationHarshness.VehicleDetails;
using NoiseVibrationHarshness.Vibrations;
using Xunit;
using Settings = NoiseVibrationHarshness.VibrationSettings.VibrationSettings;

namespace NoiseVibrationHarshness.Tests
{
    /// <summary>
    /// The powertrain editor (vehicle details tab): the engine, drive type, final drive and tyre correction
    /// entered in the editor change the plug-in's powertrain, which the editor saves with the settings and
    /// reads back (PowertrainEditorView.SaveXml/LoadXml: the first Car element; the tyre correction is not in it).
    /// </summary>
    public class DataPowertrainEditorTests
    {
        [Fact]
        public void ValuesEnteredInTheEditorAreSavedWithTheSettingsAndReadBack()
        {
            // The engine editor reads the EnableEnginePosition feature, so this runs with the program's feature set.
            Assert.Equal(new[] { "VConfiguration", "6", "RearWheelDrive", "3.73", "1.05", "1.03" }, DataEntryProgram.Run("powertrain-editor"));
        }

        [Fact]
        public void AdvancedEditorWithoutAViewModelDisposes()
        {
            // The view model setter takes null; disposing the editor then must not throw.
            new AdvancedPowertrainEditor((VehicleSelectionViewModel)null).Dispose();
        }

        /// <summary>
        /// A V8 chosen for the powertrain being edited (SelectPowertrain) keeps its eight cylinders, though the
        /// editor's count before (the default four) is not offered for a V engine.
        /// </summary>
        [Fact]
        public void APowertrainChosenForTheEditorKeepsItsCylinderCount()
        {
            Assert.Equal(new[] { "VConfiguration 8", "8" }, DataEntryProgram.Run("powertrain-editor-select"));
        }

        internal static string[] SelectPowertrain()
        {
            var settings = new Settings(new AftermarketFeatures());
            var powertrain = new Powertrain(settings.TireCorrectionFactorLookup);
            var editor = new PowertrainEditorViewModel(powertrain, settings);
            var v8 = new Powertrain(settings.TireCorrectionFactorLookup);
            v8.Engine.CylinderCount = 8;
            v8.Engine.Configuration = EngineConfiguration.VConfiguration;

            editor.CopyPowertrain(v8);

            return new[] { powertrain.Engine.Configuration + " " + powertrain.Engine.CylinderCount, editor.EngineEditor.SelectedCylinderCount.ToString() };
        }

        internal static string[] EditSaveAndReadBack()
        {
            var settings = new Settings(new AftermarketFeatures());
            var powertrain = new Powertrain(settings.TireCorrectionFactorLookup);
            var editor = new PowertrainEditorViewModel(powertrain, settings);

            editor.EngineEditor.SelectedEngineConfiguration = EngineConfiguration.VConfiguration;
            editor.EngineEditor.SelectedCylinderCount = 6;
            editor.TransmissionDriveType = TransmissionDriveType.RearWheelDrive;
            editor.FinalDriveRatio = 3.73;
            // With the rear wheels driven, the correction belongs to the rear tyre.
            editor.TireCorrectionFactor = 1.05m;

            var saved = new StringWriter();
            using (var writer = XmlWriter.Create(saved))
            {
                writer.WriteStartElement("CustomSettings");
                powertrain.WriteXml(writer);
                writer.WriteEndElement();
            }
            var document = new XmlDocument();
            document.LoadXml(saved.ToString());
            var read = new Powertrain(settings.TireCorrectionFactorLookup);
            read.ReadXml((XmlElement)document.SelectSingleNode("CustomSettings").SelectNodes("Car")[0], settings.TireCorrectionFactorLookup);

            return new[]
            {
                read.Engine.Configuration.ToString(), read.Engine.CylinderCount.ToString(), read.Transmission.DriveType.ToString(),
                read.Transmission.FinalDriveRatio1to4.ToString(CultureInfo.InvariantCulture),
                // The correction is not part of the XML (it comes from the tyre size lookup); it is kept on the rear tyre.
                powertrain.RearTire.TireCorrection.ToString(CultureInfo.InvariantCulture),
                powertrain.FrontTire.TireCorrection.ToString(CultureInfo.InvariantCulture),
            };
        }
    }
}
