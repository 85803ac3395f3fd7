using System;
using System.Threading;
using System.Windows.Forms;
using PropshaftBalancing.Wizard;
using Xunit;

namespace PropshaftBalancing.Tests
{
    public class SetupWizardTests
    {
        public SetupWizardTests()
        {
            MelnoZa.Bootstrap.RegisterTypes();
            Velbebex.Common.AppResources.Initialise("MelnoZa", null);
        }

        private static void Pump(Func<bool> condition)
        {
            var until = DateTime.UtcNow.AddSeconds(10);
            while (!condition() && DateTime.UtcNow < until)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        [Fact(Skip = "Blocked by a hidden value (BUILD.md decision 1): the strip is found by SquareWaveDetector through "
            + "BrivaVik.Measurements.SquareWave.GetRange, whose SignalI.RangeY reads BrivaVik.Numbers.GetDouble[0], so the "
            + "opto step never sees the strip (the same check gives the analysers' StrobeSignalValid).")]
        public void OptoStepLetsTheUserOnOnlyWhileTheStripIsSeen()
        {
            var feed = new FeedController();
            using (var wizard = new BalanceSetupWizard(null, StandardBalancingConfigurations.Default, feed))
            {
                wizard.Show();
                // Scope connected, accelerometer mounted, vibration signal: on to the opto step.
                wizard.MoveNext();
                wizard.MoveNext();
                wizard.MoveNext();
                Assert.False(wizard.NextEnabled);

                var spinning = new Shaft { Imbalance = Shaft.Grams(20, 1) };
                feed.Feed(spinning);
                Pump(() => wizard.NextEnabled);
                Assert.True(wizard.NextEnabled);

                var noStrip = new Shaft { Imbalance = Shaft.Grams(20, 1), Rpm = 0 };
                feed.Feed(noStrip);
                Pump(() => !wizard.NextEnabled);
                Assert.False(wizard.NextEnabled);
            }
        }
    }
}
