using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Velbebex.Common.Types.Drawing;
using Velbebex.Drivers;
using Velbebex.GarraRio.CircularDataBuffer;
using Velbebex.GarraRio.Reactive.SignalGenerator;
using Velbebex.GarraRio.Tests.Dialogs;
using Velbebex.GarraRio.Tests.MainWindow;
using Velbebex.Services.Engineering.NumberFormat;
using Velbebex.ViewModels.Awg;
using Velbebex.ViewModels.Dialogs.File;
using Velbebex.ViewModels.Rulers;
using Velbebex.ViewModels.SignalGenerator;
using Velbebex.ViewModels.Viewports.UtilityViewports.Awg;
using Xunit;

namespace Velbebex.GarraRio.Tests.SignalGenerator
{
    [Collection("Scope stand-in")]
    public class SignalGeneratorTests
    {
        /// <summary>The scope stand-in's test-only call: the volts its generator gives t seconds into its output.</summary>
        [DllImport("ps4000a")]
        private static extern uint StandIn_SigGenOutput(DriverHandle handle, double t, out double volts);

        private static double Output(ScopeStandIn scope, double t)
        {
            Assert.Equal(0u, StandIn_SigGenOutput(scope.Device.Handle, t, out double volts));
            return Math.Round(volts, 3);
        }

        /// <summary>Presses the generator's button in the toolbar tray: its options, in the options panel.</summary>
        private static SignalGeneratorOptionsViewModel OpenPanel(MainWindowUnderTest main)
        {
            main.ViewModel.ToolbarTray.SignalGenerator.ShowPanel.Execute(null);
            return Assert.IsType<SignalGeneratorOptionsViewModel>(main.ViewModel.OptionsPanel.Panel.Options);
        }

        /// <summary>Chooses the arbitrary wave: the AWG editor the scope display then shows.</summary>
        private static AwgViewModel ChooseArbitrary(MainWindowUnderTest main, SignalGeneratorOptionsViewModel generator)
        {
            generator.WaveType = SignalGeneratorWaveType.Arbitrary;
            return Assert.IsType<AwgMemberHeaderViewModel>(main.ViewModel.MainViewportGrid.Members.Last()).Awg;
        }

        [Fact]
        public void TheGeneratorsPanel_AndTheWaveformTheEditorDrawsOrImports_ReachTheDeviceAtTheirFrequencyAndAmplitude()
        {
            using (var scope = new ScopeStandIn())
            using (var main = new MainWindowUnderTest())
            using (var folder = new TempFolder())
            {
                main.Controller.Connect(scope.Device);
                var dialogs = main.Dialogs;
                var generator = OpenPanel(main);

                // A 1 kHz sine of 2 V peak to peak, 0.5 V up: a quarter period in, 1.5 V.
                generator.Frequency = 1000;
                generator.Amplitude = 2;
                generator.Offset = 0.5;
                generator.Enabled = true;
                Assert.True(main.ViewModel.ToolbarTray.SignalGenerator.Enabled);
                Assert.Null(generator.Error);
                Assert.Equal(new[] { 1.5, -0.5 }, new[] { Output(scope, 0.25e-3), Output(scope, 0.75e-3) });
                Assert.Throws<ArgumentOutOfRangeException>(() => generator.Amplitude = 4);

                // Drawn: +1 V for the first half, -1 V for the second (the graph is +2 V at its top, -2 V at its foot).
                var awg = ChooseArbitrary(main, generator);
                Assert.Equal(SignalGeneratorWaveType.Arbitrary, main.Model.SignalGenerator.WaveType);
                awg.Graph.Size = new Size(101, 41);
                awg.Graph.MousePosition = new Point(0, 10);
                awg.Graph.MouseLeftButtonDown.Execute(null);
                awg.Graph.MousePosition = new Point(50, 10);
                awg.Graph.MousePosition = new Point(51, 30);
                awg.Graph.MousePosition = new Point(100, 30);
                awg.Graph.MouseLeftButtonUp.Execute(null);
                awg.Frequency = 2000;
                awg.Apply.Execute(null);
                Assert.Equal(new[] { 2.0, 0.0 }, new[] { generator.Amplitude, generator.Offset });
                Assert.Equal(new[] { 1.0, -1.0 }, new[] { Output(scope, 0.2 / 2000), Output(scope, 0.8 / 2000) });
                Assert.Equal(101 * 41 * 4, awg.Graph.Image.GetPixelData().Length);

                // Imported from the file chosen in the open dialog: a ramp from 0 to 1.5 V of four samples, played at
                // 2 kHz; exported to the file chosen in the save dialog.
                File.WriteAllLines(folder.File("ramp.txt"), new[] { "# ramp", "0", "0.5", "1", "1.5" });
                dialogs.User = DialogServiceStandIn.Picks(folder.File("ramp.txt"));
                awg.Import.Execute(null);
                awg.Apply.Execute(null);
                Assert.Equal(new[] { 0.0, 0.5, 1.0, 1.5 }, Enumerable.Range(0, 4).Select(i => Output(scope, (i + 0.5) / 4 / 2000)));
                dialogs.User = DialogServiceStandIn.Picks(folder.File("exported.txt"));
                awg.Export.Execute(null);
                Assert.Equal(new[] { "0", "0.5", "1", "1.5" }, File.ReadAllLines(folder.File("exported.txt")));
                Assert.IsType<SelectFileOpenDialogViewModel>(dialogs.Shown[0]);
                Assert.True(dialogs.Shown.All(dialog => dialog.IsDisposed));

                // Undone, the drawn waveform is back.
                awg.Undo.Execute(null);
                Assert.Equal(1024, awg.NumberOfSamples);
            }
        }

        [Fact]
        public void ImportFromAChannel_WithTheChoiceOn_TakesOnlyTheSamplesBetweenTheTimeRulers()
        {
            using (var main = new MainWindowUnderTest())
            {
                var awg = ChooseArbitrary(main, OpenPanel(main));
                // A ramp of 100 samples a microsecond apart, triggered at sample 20; the rulers at -10 and 30 µs.
                var ramp = Enumerable.Range(0, 100).Select(i => i / 100.0).ToArray();
                main.Model.AddBuffer(new WaveformBuffer(1e-6, 20, new[] { new ChannelSamples("A", "V", ramp) }));
                main.ViewModel.MainViewportGrid.SelectedGraph.Rulers.Set(RulerKind.Time, null, 30e-6, -10e-6);
                awg.SelectedChannel = "A";
                awg.BetweenTimeRulers = true;

                awg.ImportWholeTrace.Execute(null);

                Assert.Equal(ramp.Skip(10).Take(40), awg.Waveform.Samples);
            }
        }

        [Fact]
        public void ABitStreamMakesTheEditorsWaveform_AndWhatIsWrongWithItIsKeptAsItsErrors()
        {
            using (var main = new MainWindowUnderTest())
            {
                var awg = ChooseArbitrary(main, OpenPanel(main));
                awg.NumberOfSamples = 8;
                var hex = awg.HexBitStream;

                hex.BitStream = "A5";
                hex.LogicLowValue = -1;
                hex.Generate.Execute(null);
                Assert.Equal(new double[] { 1, -1, 1, -1, -1, 1, -1, 1 }, awg.Waveform.Samples);

                hex.BitStream = "A5G";
                hex.LogicHighValue = 3;
                Assert.Equal(new[] { nameof(hex.BitStream), nameof(hex.PeakToPeakVoltage) }, new[] { "BitStream", "PeakToPeakVoltage" }.Where(name => hex.GetErrors(name).Cast<string>().Any()));
                Assert.False(hex.Generate.CanExecute(null));
                hex.ResetErrors(nameof(hex.PeakToPeakVoltage));
                Assert.True(hex.HasErrors);
            }
        }

        [Fact]
        public void TheAmplitudesBox_TakesWhatIsTypedWithinWhatTheOutputSwingsWithTheOffset()
        {
            using (var main = new MainWindowUnderTest())
            {
                var generator = OpenPanel(main);
                generator.Amplitude = 1;
                generator.Offset = 1;

                // The box's keypad over the members its XAML binds: 3 V typed is cut to 2 V, 1 V + 1 V being the most.
                var keypad = new CalculatorInputReactor<SignalGeneratorOptionsViewModel>(generator, "AmplitudeNumber", "AmplitudeRange", () => 3);
                keypad.Reset(true);
                keypad.Input.OnNext("3");
                Assert.Equal(2.0, main.Model.SignalGenerator.Amplitude, 6);
            }
        }
    }
}
