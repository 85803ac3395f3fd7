/*
 * Drives the guided flows through their view models and checks what each leaves on the scope model
 * or in the main window. The flows covered are the setup wizard, the interactive test it starts,
 * setup by channel label, and connect-detect. The wizard and label tests build a bare
 * `DeviceController` model. The others go through `MainWindowUnderTest`, pressing tools by key and
 * finding the result in the lightbox or the viewport grid. The connect-detect test also connects
 * an opened unit fed from a `ScopeInput`.
 */
using System;
using System.Linq;
using Velbebex.Common.Types.SetupWizard;
using Velbebex.Devices;
using Velbebex.Devices.Tests;
using Velbebex.GarraRio.Tests.MainWindow;
using Velbebex.ViewModels.ConnectDetect;
using Velbebex.ViewModels.InteractiveTest;
using Velbebex.ViewModels.SetupByChannelLabel;
using Velbebex.ViewModels.SetupWizard;
using Velbebex.ViewModels.SetupWizard.TestSelection;
using Velbebex.ViewModels.SetupWizard.Warnings;
using Xunit;

namespace Velbebex.GarraRio.Tests.GuidedFlows
{
    /// <summary>
    /// xUnit runs the tests of one named collection one after another, never in parallel with each
    /// other.
    /// </summary>
    [Collection("Scope stand-in")]
    public class GuidedFlowTests
    {
        [Fact]
        public void SetupWizard_GoesOnOnlyOnceATestIsPicked_WarnsOfTheChannelsItChanges_AndFinishSetsTheScopeUpAndStartsTheSteps()
        {
            var model = new DeviceController().ScopeModel;
            // Channel C (index 2) is switched on first so that the test's plan has a channel to
            // turn off, which the warnings step must then report.
            model.Channels[2].Enabled = true;
            InteractiveTestViewModel started = null;
            // The callback records the interactive test that finishing the wizard starts, so the
            // last assertion can check it.
            var wizard = SetupWizardFlow.Create(model, test => started = test);

            // Next stays disabled until a test is picked on the first step.
            Assert.False(wizard.NextCommand.CanExecute(null));
            wizard.SelectedIndex = 2;
            // Jumping straight to the third step is refused while nothing is selected, so the
            // index stays on the selection step.
            Assert.Equal(0, wizard.SelectedIndex);

            var selection = (SetupWizardSelectTestViewModel)wizard.CurrentStep;
            selection.SelectedTest = selection.Tests.Single(test => test.Type == TestType.Starter);
            wizard.NextCommand.Execute(null);
            var channels = (SetupWizardChannelSettingsViewModel)wizard.CurrentStep;
            // The channel step shows the Starter test's plan (A and B on, C and D off), not the
            // model's current state, in which C is on.
            Assert.Equal(new[] { true, true, false, false }, channels.Channels.Select(channel => channel.Enabled).ToArray());
            // Finish is not offered on the channel step, only once the warnings step is reached.
            Assert.False(wizard.FinishCommand.CanExecute(null));

            wizard.NextCommand.Execute(null);
            // Only C is named as changed, because the plan switches it off while the model had it
            // on.
            Assert.Equal(new[] { "C" }, ((SetupWizardWarningsViewModel)wizard.CurrentStep).ChangedChannels);
            wizard.FinishCommand.Execute(null);

            // Nothing reaches the model until Finish; then the probe, ranges, trigger source and
            // level, and sample rate are all written, and the callback receives the picked test.
            Assert.True(wizard.Finished);
            Assert.Equal("600A AC/DC Current Clamp", model.Channels[0].ProbeName);
            Assert.Equal(1000, model.Channels[0].ProbeScaling);
            Assert.Equal(600, model.Channels[0].Range);
            Assert.Equal(20, model.Channels[1].Range);
            Assert.False(model.Channels[2].Enabled);
            Assert.Equal("A", model.Trigger.Source);
            Assert.Equal(100, model.Trigger.Level);
            Assert.Equal(10000, model.Timebase.SampleRate);
            Assert.Equal(TestType.Starter, started.Test);
        }

        [Fact]
        public void InteractiveTest_TheTestTheWizardSetsUpShowsBesideTheWaveform_WithItsSummary()
        {
            using (var main = new MainWindowUnderTest())
            {
                main.Press("SetupWizard");
                // The SetupWizard tool opens the wizard as a tabbed lightbox; its first step is
                // test selection.
                var wizard = (Velbebex.ViewModels.Dialogs.GuidedFlow.TabbedLightboxViewModel)main.ViewModel.LightboxContent;
                var selection = (SetupWizardSelectTestViewModel)wizard.CurrentStep;
                selection.SelectedTest = selection.Tests.Single(test => test.Type == TestType.Compression);
                // Two Next presses pass the channel step and reach the warnings step, where Finish
                // is allowed.
                wizard.NextCommand.Execute(null);
                wizard.NextCommand.Execute(null);
                wizard.FinishCommand.Execute(null);

                // Finishing adds exactly one interactive-test member to the main viewport grid,
                // whose body holds the started test.
                var member = main.ViewModel.MainViewportGrid.Members.Single(m => m.MemberType == NorleFen.Viewports.Enums.ViewportMemberType.InteractiveTest);
                var test = Assert.IsType<InteractiveTestViewModel>(member.Body.MemberContent);
                Assert.Equal(TestType.Compression, test.Test);
                Assert.Equal("Starter current and battery voltage while the engine cranks.", test.Summary);
            }
        }

        [Fact]
        public void SetupByChannelLabel_EachLabelSetsItsChannelUp_AChannelWithoutOneGoesOff_AndTheLabelsAreKept()
        {
            var model = new DeviceController().ScopeModel;
            // Channel D is on beforehand, so the test can show that a channel left without a label
            // is switched off by Apply.
            model.Channels[3].Enabled = true;
            var setup = new SetupByChannelLabelViewModel(model);

            setup.Items[0].SelectedLabel = "BatteryVoltage";
            setup.Items[1].SelectedLabel = "ChargingRipple";
            setup.Items[2].SelectedLabel = "NoSuchLabel";
            // A label the setup does not know marks its item disabled as soon as it is chosen.
            Assert.True(setup.Items[2].IsDisabled);
            setup.ApplyCommand.Execute(null);

            // Each known label applies its own settings: BatteryVoltage gives range 20 on A, and
            // ChargingRipple gives AC coupling and range 0.5 on B.
            Assert.Equal(20, model.Channels[0].Range);
            Assert.Equal(ChannelCouplings.AC, model.Channels[1].Coupling);
            Assert.Equal(0.5, model.Channels[1].Range);
            Assert.False(model.Channels[3].Enabled);
            // Labels are stored on the channels; the unknown label on C and the empty D are both
            // kept as null.
            Assert.Equal(new[] { "BatteryVoltage", "ChargingRipple", null, null }, model.Channels.Select(channel => channel.Label).ToArray());
            // A fresh view model reads its selections back from the labels stored on the model.
            Assert.Equal("BatteryVoltage", new SetupByChannelLabelViewModel(model).Items[0].SelectedLabel);
        }

        [Fact]
        public void ConnectDetect_FromItsTool_TellsTheChannelsWithASignalFromTheOpenOnes_AsEachBufferIsCaptured()
        {
            // A square wave of 1000 samples switches between 0 and 1 every 50 samples, giving a
            // period of 100 samples.
            var square = Enumerable.Range(0, 1000).Select(i => i % 100 < 50 ? 0.0 : 1.0).ToArray();
            // The three buffers feed channels A, B and C in turn: the square wave, all zeros, and
            // a constant 0.5.
            using (var input = new ScopeInput(1e-6, new[] { square, new double[1000], Enumerable.Repeat(0.5, 1000).ToArray() }))
            using (var unit = ScopeStandIn.OpenUnit())
            using (var main = new MainWindowUnderTest())
            {
                var model = main.Model;
                // A to C are switched on at the same range so that only their signals differ.
                foreach (var channel in model.Channels.Take(3))
                {
                    channel.Enabled = true;
                    channel.Range = 2;
                }

                model.Timebase.SampleCount = 500;
                // The unit is connected before the tool opens, so the next capture reaches the
                // detect view.
                main.Controller.Connect(unit);
                main.Press("ConnectDetect");
                var member = main.ViewModel.MainViewportGrid.Members.Single(m => m.MemberType == NorleFen.Viewports.Enums.ViewportMemberType.ConnectDetect);
                var detect = Assert.IsType<ConnectDetectViewModel>(member.Body.MemberContent);
                // No statuses exist until a buffer has been captured.
                Assert.Empty(detect.ChannelStatuses);

                main.Controller.Capture(TimeSpan.FromSeconds(5));

                // C's flat 0.5 level still counts as connected; only B's all-zero buffer reads as
                // open.
                Assert.Equal(new[] { "A:True", "B:False", "C:True" }, detect.ChannelStatuses.Select(status => status.ChannelName + ":" + status.IsConnected).ToArray());
            }
        }
    }
}
