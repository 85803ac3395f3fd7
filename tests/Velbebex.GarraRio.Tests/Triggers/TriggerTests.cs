using System;
using System.Linq;
using GarraRio.ViewModels;
using NorleFen.Triggers;
using Velbebex.GarraRio.Tests.MainWindow;
using Velbebex.Services.Engineering.NumberFormat;
using Velbebex.ViewModels.Triggers;
using Xunit;

namespace Velbebex.GarraRio.Tests.Triggers
{
    [Collection("Scope stand-in")]
    public class TriggerTests
    {
        [Fact]
        public void TheSimpleTriggerReachesTheCapture_AndTheAdvancedDigitalAndLogicTriggersTheModel()
        {
            using (var scope = new ScopeStandIn())
            using (var main = new MainWindowUnderTest())
            {
                // The panel the trigger toolbar opens, over the controller the start makes.
                var controller = main.Controller;
                var model = controller.ScopeModel;
                model.Channels[0].Enabled = true;
                model.Channels[0].Range = 2;
                model.Channels[1].Range = 1;
                main.ViewModel.ToolbarTray.TriggerOptions.ShowPanel.Execute(null);
                var trigger = (TriggerOptionsViewModel)((TriggerOptionsPanelViewModel)main.ViewModel.OptionsPanel.Panel).Options;

                // Simple: A rising through 0.5 V; 3 V is outside A's ±2 V and is refused, as the device's channel refuses it.
                trigger.Source = "A";
                trigger.Direction = ReactiveTriggerThresholdDirection.Rising;
                trigger.Level = 0.5;
                trigger.PreTrigger = 25;
                Assert.Throws<ArgumentOutOfRangeException>(() => trigger.Level = 3);
                Assert.Equal(0.5, model.Trigger.Level);
                Assert.Equal(25, model.Trigger.PreTrigger);
                controller.Connect(scope.Device);
                var buffer = controller.Capture(TimeSpan.FromSeconds(5));
                Assert.Equal(500, buffer.TriggerIndex);
                Assert.Equal(new[] { 0.0, 1.0 }, new[] { buffer.Channels[0].Samples[499], buffer.Channels[0].Samples[500] }.Select(v => Math.Round(v, 2)));

                // Advanced: a window has its own directions and a second threshold; the device's level trigger does not take it.
                trigger.SelectType.Execute(TriggerType.Window);
                Assert.Equal(new[] { ReactiveTriggerThresholdDirection.Enter, ReactiveTriggerThresholdDirection.Exit, ReactiveTriggerThresholdDirection.EnterOrExit }, trigger.Directions);
                Assert.Equal(ReactiveTriggerThresholdDirection.Enter, model.Trigger.ThresholdDirection);
                trigger.Level2 = -0.5;
                Assert.True(trigger.HasSecondThreshold);
                Assert.Null(model.Trigger.Source);

                // A new source brings the levels into its range: B reads ±1 V.
                trigger.Level = 1.5;
                trigger.Source = "B";
                Assert.Equal(new[] { 1.0, -0.5 }, new[] { model.Trigger.Level, model.Trigger.Level2 });

                // Digital: D3 rising, D0 low (a toggle on from don't care); a letter that is no condition is refused.
                trigger.SelectType.Execute(TriggerType.Digital);
                trigger.Digital.Entries[3].Text = "r";
                trigger.Digital.Entries[0].Toggle.Execute(null);
                Assert.Throws<ArgumentException>(() => trigger.Digital.Entries[1].Text = "Q");
                Assert.Equal(new[] { DigitalTriggerCondition.Low, DigitalTriggerCondition.DontCare, DigitalTriggerCondition.DontCare, DigitalTriggerCondition.Rising },
                    model.Trigger.DigitalConditions.Take(4).ToArray());

                // Logic: B low, NOR-ed.
                trigger.SelectType.Execute(TriggerType.Logic);
                trigger.Logic.Sources[1].Include.Execute(null);
                trigger.Logic.IncludedSources.Single().Direction = "Low";
                trigger.Logic.Gate = LogicTriggerGate.Nor;
                Assert.Equal(LogicTriggerCondition.Low, model.Trigger.LogicSources["B"].Condition);
                Assert.Equal(new[] { "B" }, model.Trigger.LogicSources.Keys);

                // Back to the simple edge: the device triggers again, except in mode None.
                trigger.SelectType.Execute(TriggerType.SimpleEdge);
                Assert.Equal("B", model.Trigger.Source);
                trigger.Mode = TriggerMode.None;
                Assert.Null(model.Trigger.Source);
            }
        }

        [Fact]
        public void ALevelTypedInTheThresholdBoxReachesTheModel_WithinTheSourcesRange()
        {
            using (var main = new MainWindowUnderTest())
            {
                main.Model.Channels[0].Range = 0.2;
                main.ViewModel.ToolbarTray.TriggerOptions.ShowPanel.Execute(null);
                var trigger = (TriggerOptionsViewModel)((TriggerOptionsPanelViewModel)main.ViewModel.OptionsPanel.Panel).Options;

                // The box's keypad over its bindings, as CalculatorTextBox makes it: 5 V is beyond A's ±200 mV, so its end is taken.
                var keypad = new CalculatorInputReactor<TriggerOptionsViewModel>(trigger, nameof(trigger.LevelNumber), nameof(trigger.LevelRange), () => 3);
                keypad.Reset(true);
                keypad.Input.OnNext("5");
                Assert.Equal(0.2, main.Model.Trigger.Level);
            }
        }
    }
}
