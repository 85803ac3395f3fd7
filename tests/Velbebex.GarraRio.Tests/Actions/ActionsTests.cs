/*
 * Runs the actions panel end to end on a main window under test: a capture action that runs a
 * program, saves the capture, plays a sound and exports decoder data, then a mask-fail action that
 * stops the scope. Captures are made by adding buffers to the scope model. Results are read from
 * LastError, the files in the temporary folder and the dialogs recorded in Shown. Only the last
 * failing callback's error is seen, so callbacks are removed and LastError is cleared to expose
 * the one being checked.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Input;
using Velbebex.GarraRio.Tests.Dialogs;
using Velbebex.GarraRio.Tests.MainWindow;
using Velbebex.GarraRio.Tests.Measurements;
using Velbebex.MVVM.IoC;
using Velbebex.ViewModels.Actions;
using Velbebex.ViewModels.Actions.ActionCallbacks;
using Velbebex.ViewModels.Dialogs.File;
using Velbebex.ViewModels.MoreTools.ToolsPanel;
using Xunit;

namespace Velbebex.GarraRio.Tests.Actions
{
    [Collection("Scope stand-in")]
    public class ActionsTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test and calls Dispose after it, so every test gets
        /// its own empty folder.
        /// </summary>
        private readonly TempFolder _folder = new TempFolder();

        public void Dispose()
        {
            _folder.Dispose();
        }

        [Fact]
        public void ActionsOnEvents_SaveTheCapture_RunAProgramOnlyWhenAllowed_ExportDecoderData_PlayASoundOnWindows_AndStopTheScope()
        {
            using (var main = new MainWindowUnderTest())
            {
                var controller = main.Controller;
                var masks = VelbebexIoC.Default.Resolve<Velbebex.ViewModels.Masks.MasksViewModel>();
                main.ViewModel.ToolsPanel.Tools.OfType<ActionsToolsPanelViewModel>().Single().PressButton.Execute(null);
                var actions = Assert.IsType<ActionsViewModel>(main.ViewModel.OptionsPanel.Panel.Options);
                // Each path is chosen in the program's file dialog, the one its option asks for.
                var dialogs = main.Dialogs;
                // User must be set before Execute, because the browse command shows the dialog
                // then, and each dialog shown is appended to dialogs.Shown in order.
                void Choose(ICommand browse, string path)
                {
                    dialogs.User = DialogServiceStandIn.Picks(path);
                    browse.Execute(null);
                }

                var onCapture = actions.Add();
                Assert.Equal(ActionEventType.Capture, onCapture.Event);
                var ran = _folder.File("ran");
                var run = onCapture.Callbacks.Add(ActionCallbackType.RunExternal);
                Choose(run.RunLocation.Browse, "/usr/bin/touch");
                run.RunArguments.Arguments = "\"" + ran + "\"";
                var save = onCapture.Callbacks.Add(ActionCallbackType.Save);
                Choose(save.SaveLocation.Browse, _folder.File("capture.pssx"));
                onCapture.Callbacks.Add(ActionCallbackType.Sound);
                // Shown[0] is the run program's open dialog, in the Report category, and Shown[1]
                // is the save dialog, in the order the browse commands ran.
                Assert.Equal(FileCategory.Report, Assert.IsType<OpenActionDialogViewModel>(dialogs.Shown[0]).Category);
                Assert.IsType<SaveFileActionDialogViewModel>(dialogs.Shown[1]);

                var onMaskFail = actions.Add();
                // Events and AddItems are indexed by the enum's value, so their order follows
                // ActionEventType and ActionCallbackType.
                onMaskFail.Events[(int)ActionEventType.MaskFail].Select.Execute(null);
                Assert.True(onMaskFail.Events[(int)ActionEventType.MaskFail].IsSelected);
                onMaskFail.Callbacks.AddItems[(int)ActionCallbackType.Stop].AddCommand.Execute(null);

                // The first capture: external code is not allowed, yet the capture is saved; the sound player is Windows'.
                controller.ScopeModel.AddBuffer(TestWaveforms.Buffer(TestWaveforms.Sine(100, 50, 1)));
                Assert.True(File.Exists(_folder.File("capture_1.pssx")));
                Assert.Equal("Actions_SoundWindowsOnly", actions.LastError);
                // On Windows the program's sound factory plays the beep from the program's resources.
                Assert.IsType<byte[]>(new Velbebex.MVVM.Resources.Localizer().GetObject("ActionSound_Beep"));
                actions.LastError = null;
                // Items[2] is the sound callback, the third one added. Without it, the run
                // callback's refusal is the last error left.
                onCapture.Callbacks.Items.Remove(onCapture.Callbacks.Items[2]);
                controller.ScopeModel.AddBuffer(TestWaveforms.Buffer(TestWaveforms.Sine(100, 50, 1)));
                Assert.Equal("Actions_ExternalCodeNotAllowed", actions.LastError);
                Assert.False(File.Exists(ran));

                // The allowed program runs on the next capture; the export hands the decoders chosen to the serial
                // decoding's export (here one that writes their names).
                actions.AllowExternalCode = true;
                // Both hooks are replaced with lambdas, so the export writes the chosen decoder
                // names joined with commas.
                actions.DecoderNames = () => new[] { "UART", "CAN" };
                actions.DecoderExporter = (decoders, path) => File.WriteAllText(path, string.Join(",", decoders));
                var export = onCapture.Callbacks.Add(ActionCallbackType.ExportDecoder);
                // Sources[1] matches the second name, CAN, so the export file holds only that
                // name.
                export.ExportSources.Sources[1].IsSelected = true;
                Choose(export.ExportLocation.Browse, _folder.File("decoded.csv"));
                Assert.IsType<ExportDecoderActionDialogViewModel>(dialogs.Shown[2]);
                controller.ScopeModel.AddBuffer(TestWaveforms.Buffer(TestWaveforms.Sine(100, 50, 1)));
                Assert.True(File.Exists(_folder.File("capture_3.pssx")));
                Assert.Equal("CAN", File.ReadAllText(export.ExportLocation.FilePath));
                // The external program finishes in its own time, so the test polls for its file
                // for up to 20 seconds.
                Assert.True(SpinWait.SpinUntil(() => File.Exists(ran), TimeSpan.FromSeconds(20)));

                // A mask around 0 V on A, which the stand-in's square wave (0 to 1 V) fails: running on the stand-in,
                // the first capture stops the scope.
                onCapture.RemoveCommand.Execute(null);
                controller.ScopeModel.AddBuffer(TestWaveforms.Buffer(new double[1000]));
                // The mask is generated from the 1000-sample zero buffer added above, and its
                // FailureCount is taken as a baseline before the scope runs.
                var mask = masks.Creator.Generate();
                var failures = mask.FailureCount;
                using (var scope = new ScopeStandIn())
                {
                    ScopeStandIn.SetUp(controller.ScopeModel);
                    controller.Connect(scope.Device);
                    controller.Run();
                    // The mask-fail action's Stop callback is what ends the run, and the wait
                    // gives up after 20 seconds.
                    Assert.True(SpinWait.SpinUntil(() => !controller.IsRunning, TimeSpan.FromSeconds(20)));
                }

                Assert.True(mask.FailureCount > failures);
            }
        }
    }
}
