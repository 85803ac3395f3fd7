using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using NoiseVibrationHarshness.Tach;
using NoiseVibrationHarshness.VehicleDetails;
using NoiseVibrationHarshness.Views.PowertrainEditor;
using NoiseVibrationHarshness.Vibrations;
using Velbebex.Devices;
using Xunit;

namespace NoiseVibrationHarshness.Tests
{
    /// <summary>
    /// The setup wizard, built as the plug-in builds it (program features, the powertrain
    /// editor's stages, the scope stand-in opened through 015's device class): its stages, the
    /// licence check that keeps it at the scope step while the scope holds no NVH licence, and the
    /// way on once the test has given the scope one, through the powertrain, interface and sensor
    /// steps to Finish.
    /// </summary>
    public class AnalysisWizardTests
    {
        /// <summary>
        /// The program's features choose the advanced powertrain editor (its vehicle information
        /// stage, whose make list reads the vehicle database); a feature set with
        /// BasicDatabaseUserControl chooses the basic one (engine, drive type and differential stages).
        /// </summary>
        [Theory]
        [InlineData("advanced", "VehicleInformationStageView", "VehicleInformationStageView True|makes None")]
        [InlineData("basic", "EngineInformationStageView,DrivetrainInformationStage,DifferentialStageView",
            "EngineInformationStageView True|DrivetrainInformationStage False|DifferentialStageView True")]
        public void SetupWizardStopsAtTheScopeStepWithoutAnNvhLicenceAndPassesItOnceTheScopeHoldsOne(string editor, string editorStages, string editorSteps)
        {
            var result = DataEntryProgram.Run("setup-wizard", editor);

            Assert.Equal(new[]
            {
                "BaseStepNoHelp,PSConnectStage,TachSelectionStage,DiagnosticConnectStage,SquareWaveRpmStage,StaticRpmStage," +
                editorStages + ",GearingStageView,TireStageView,InterfaceSelectionStage,SensorStage,ConnectAccelerometerStage,SensorPlacementStage,CompletedStage",
                "BaseStepNoHelp True",
                "PSConnectStage False",
                "PSConnectStage False",
                "False",
                "0",
                "BaseStepNoHelp True",
                "PSConnectStage True",
                "TachSelectionStage True",
                "StaticRpmStage True",
            }.Concat(editorSteps.Split('|')).Concat(new[]
            {
                "GearingStageView True",
                "TireStageView True",
                "InterfaceSelectionStage False",
                "SensorStage True",
                "ConnectAccelerometerStage True",
                "SensorPlacementStage True",
                "CompletedStage True",
                "closed False True",
            }), result);
        }

        /// <summary>
        /// The gearing step shows a gearbox of more gears than the designer's eight, within the
        /// supported maximum.
        /// </summary>
        [Fact]
        public void GearingStepShowsAGearCountAboveEight()
        {
            var settings = new NoiseVibrationHarshness.VibrationSettings.VibrationSettings(new AftermarketFeatures());
            var powertrain = new Powertrain(settings.TireCorrectionFactorLookup);
            while (powertrain.Transmission.GearRatios.Count < 10)
                powertrain.Transmission.GearRatios.Add(1.0);
            using (var view = new GearingStageView(new GearboxViewModel(powertrain, settings)))
                Assert.Equal(10, All(view).OfType<NumericUpDown>().Single(c => c.Name == "numericUpDownGearCount").Value);
        }

        /// <summary>
        /// Finish at the summary step ends the wizard and closes its form: WizardClosed is raised
        /// once, not again by the close.
        /// </summary>
        [Fact]
        public void FinishAtTheSummaryStepRaisesWizardClosedOnce()
        {
            AnalysisServices.Register();
            var settings = new NoiseVibrationHarshness.VibrationSettings.VibrationSettings(new AftermarketFeatures());
            settings.NvhHardwareConfiguration.SetDefaultConfiguration();
            var powertrain = new Powertrain(settings.TireCorrectionFactorLookup);
            var editor = new NoStagesEditor();
            using (var wizard = new VibrationWizard(new WizardArguments
            {
                VibrationSettings = settings,
                PowertrainEditor = editor,
                TachInputSource = () => TachInputTypes.Static,
                VehicleTypes = NoiseVibrationHarshness.VehicleTypeDefinitions.VehicleTypesDefinitions,
            }))
            {
                wizard.SetTachController(new TachController(powertrain, editor, settings));
                // The wizard opens at its last step, the summary.
                wizard.LoadSteps += (sender, e) => wizard.FirstStepName = "CompletedStage";
                var results = new List<bool>();
                wizard.WizardClosed += results.Add;
                wizard.Show();

                Assert.Equal("CompletedStage", wizard.GetCurrentStep().Name);
                All(wizard).OfType<Button>().First(b => b.Text == "Finish").PerformClick();

                Assert.Equal(new[] { false }, results);
            }
        }

        /// <summary>A powertrain editor that adds no stages to the wizard.</summary>
        private sealed class NoStagesEditor : IPowertrainEditor
        {
            public string Name { get; set; }
            public bool Enabled { get; set; }
            public void SelectPowertrain(IPowertrain car) { }
            public IEnumerable<TSWizards.BaseStep> GetWizardStages(Action<NoiseVibrationHarshness.Gui.NVHTab> moveToTab, ITachController controller) => new TSWizards.BaseStep[0];
            public void LoadXml(System.Xml.XmlNode rootNode) { }
            public void SaveXml(System.Xml.XmlWriter writer) { }
            public void DisposeWizardStages() { }
            public void SetVciCommunicationsHandler(Velbebex.Automotive.OBD.VciCommunicationHandler diagnosticDeviceDecoder) { }
            public void VciStateMachineStateChanged(Velbebex.Automotive.OBD.VciStateMachineState stateMachineState) { }
        }

        /// <summary>The scope stand-in's test-only call: gives the open unit the NVH licence.</summary>
        [DllImport("ps4000a")]
        private static extern uint StandIn_SetNvhLicence(Velbebex.Drivers.DriverHandle handle, short licensed);

        private static IEnumerable<Control> All(Control parent) =>
            parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));

        /// <summary>Run by <see cref="DataEntryProgram"/> in the process where FeaturesLookup reads the program's features.</summary>
        internal static string[] RunSetupWizard(bool advanced)
        {
            AnalysisServices.Register();
            var folder = Path.Combine(Path.GetTempPath(), "nvh-wizard-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            // The RP1210 driver list is read from the Windows folder the kernel32 stand-in names;
            // the scope stand-in plays back the input file named here.
            Environment.SetEnvironmentVariable("VELBEBEX_WINDIR", folder);
            // The vehicle database is kept in the user data folder (LocalApplicationData under Mono).
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", folder);
            var input = Path.Combine(folder, "scope-input.txt");
            File.WriteAllText(input, "# setup wizard\ninterval 1e-5\n0 0 0 0\n");
            Environment.SetEnvironmentVariable("VELBEBEX_SCOPE_INPUT", input);

            var scope = new PS4000A();
            try
            {
                var opening = scope.BeginOpen();
                while (!opening.IsCompleted) System.Threading.Thread.Sleep(20);
                scope.EndOpen(opening);

                var settings = new NoiseVibrationHarshness.VibrationSettings.VibrationSettings(new NoiseVibrationHarshness.VibrationSettings.FeaturesLookupBehaviour())
                {
                    Converter = scope
                };
                settings.NvhHardwareConfiguration.SetDefaultConfiguration();
                var powertrain = new Powertrain(settings.TireCorrectionFactorLookup);
                var controller = new VibrationController { Powertrain = powertrain };
                IPowertrainEditor editor;
                if (advanced && VibrationAnalyser.UseAdvancedPowertrainEditor)
                {
                    var database = new PowertrainCollection();
                    database.Load(settings.TireCorrectionFactorLookup);
                    editor = new AdvancedPowertrainEditor(new VehicleSelectionViewModel(database, powertrain, settings));
                }
                else
                    editor = new PowertrainEditorView(new PowertrainEditorViewModel(powertrain, settings), controller);
                var tach = new TachController(powertrain, editor, settings) { RoadSpeedCalculator = new RoadSpeedCalculator(controller) };
                using (var wizard = new VibrationWizard(new WizardArguments
                {
                    VibrationSettings = settings,
                    PowertrainEditor = editor,
                    TachInputSource = () => TachInputTypes.Static,
                    VehicleTypes = NoiseVibrationHarshness.VehicleTypeDefinitions.VehicleTypesDefinitions,
                }))
                {
                    wizard.SetTachController(tach);
                    wizard.SetConverter(scope);
                    wizard.Show();

                    var log = new List<string> { string.Join(",", wizard.GetNamesOfFirstStepThroughToLastStep()) };
                    for (int i = 0; i < 3; i++)
                    {
                        var next = All(wizard).OfType<Button>().First(b => b.Text == "Next >" || b.Text == "Finish");
                        log.Add(wizard.GetCurrentStep().Name + " " + next.Enabled);
                        next.PerformClick();
                    }
                    log.Add(wizard.IsComplete.ToString());

                    // The test gives the open unit the NVH licence; the scope step checks it again
                    // when it is shown next (Back, then Next), and the static RPM source chosen at
                    // the tach step passes over the diagnostic and square-wave steps. The drive type
                    // and interface steps move on once their choice is pressed; Finish closes it.
                    log.Add(StandIn_SetNvhLicence(scope.Handle, 1).ToString());
                    All(wizard).OfType<Button>().First(b => b.Text == "< Back").PerformClick();
                    var choices = new Dictionary<string, string> { { "DrivetrainInformationStage", "btnRearWheelDrive" }, { "InterfaceSelectionStage", "_singleNVHButton" } };
                    bool? closed = null;
                    wizard.WizardClosed += success => closed = success;
                    while (closed == null)
                    {
                        var step = wizard.GetCurrentStep();
                        var next = All(wizard).OfType<Button>().First(b => b.Text == "Next >" || b.Text == "Finish");
                        log.Add(step.Name + " " + next.Enabled);
                        var makes = All(step).OfType<ComboBox>().FirstOrDefault(c => c.Name == "comboBoxCarMake");
                        if (makes != null)
                            log.Add("makes " + string.Join(";", makes.Items.Cast<object>().Select(makes.GetItemText)));
                        if (choices.TryGetValue(step.Name, out var choice))
                            All(step).OfType<Button>().First(b => b.Name == choice).PerformClick();
                        else if (next.Enabled)
                            next.PerformClick();
                        else
                            break;
                    }
                    log.Add("closed " + closed + " " + wizard.IsComplete);
                    return log.ToArray();
                }
            }
            finally
            {
                scope.Dispose();
                Environment.SetEnvironmentVariable("VELBEBEX_SCOPE_INPUT", null);
                Directory.Delete(folder, true);
            }
        }
    }
}
