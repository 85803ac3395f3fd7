using System.Collections.Generic;
using BrivaVik.Signals;
using BrivaVik.Units;
using NoiseVibrationHarshness.DataTypes;
using NoiseVibrationHarshness.Tach;
using NoiseVibrationHarshness.VehicleDetails;
using NoiseVibrationHarshness.Vibrations;
using Xunit;

namespace NoiseVibrationHarshness.Tests
{
    /// <summary>
    /// Engine speed for the analysis, chosen on the Setup tab's tach panel (TachSelector) as the
    /// plug-in joins it to its tach controller: from the optical pickup's square wave on the scope's
    /// tach channel, and from a value the user enters; each reading also gives a road speed.
    /// </summary>
    public class AnalysisRpmTests
    {
        private readonly TachController tach;
        private readonly NoiseVibrationHarshness.Gui.ChannelSetup.TachSelector selector;
        private readonly List<double> rpms = new List<double>();
        private readonly List<VehicleSpeed> speeds = new List<VehicleSpeed>();

        public AnalysisRpmTests()
        {
            AnalysisServices.Register();
            var settings = new NoiseVibrationHarshness.VibrationSettings.VibrationSettings(new AftermarketFeatures());
            var powertrain = new Powertrain(new TireCorrectionFactorsLookup(1.03));
            tach = new TachController(powertrain, null, settings);
            // As the plug-in joins them when the vehicle changes.
            tach.RoadSpeedCalculator = new RoadSpeedCalculator(new VibrationController { Powertrain = powertrain });
            tach.RpmChanged += rpms.Add;
            // The panel lists RP1210 interfaces from the Windows folder the kernel32 stand-in names.
            var windir = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "nvh-windir");
            System.IO.Directory.CreateDirectory(windir);
            System.Environment.SetEnvironmentVariable("VELBEBEX_WINDIR", windir);
            selector = new NoiseVibrationHarshness.Gui.ChannelSetup.TachSelector { TachController = tach };
            tach.RoadSpeedChanged += speeds.Add;
        }

        [Fact]
        public void SquareWaveOfTwoPulsesPerRevolutionGivesRpm()
        {
            selector.SetSelectedRpmSource(TachInputTypes.Square);
            selector.SetNoOfPulsesPerRevolution(2);
            // 50 Hz, 0 V / 5 V, 0.1 s blocks at 10 kHz: 50 pulses/s over 2 marks = 1500 rpm.
            for (int block = 0; block < 5; block++)
            {
                var signal = new SignalF(new float[1000]) { ScaleX = 1e-4, UnitX = StaticUnits.Time };
                for (int i = 0; i < signal.Data.Length; i++)
                {
                    signal.Data[i] = (i / 100) % 2 == 0 ? 5f : 0f;
                }
                signal.Invalidate();
                tach.Update(signal);
            }

            Assert.Equal(1500, rpms[rpms.Count - 1], 0);
            Assert.Equal(5, speeds.Count);
            Assert.True(speeds[4].UnitsAreKilometersPerHour);
        }

        [Fact]
        public void StaticRpmIsReportedOnEveryUpdateAndAFlatTachSignalReadsZero()
        {
            selector.SetSelectedRpmSource(TachInputTypes.Static);
            selector.StaticRpm = 3000;
            tach.Update(null);
            Assert.Equal(3000.0, rpms[rpms.Count - 1]);

            // A tach channel that swings less than 0.5 carries no pulses.
            selector.SetSelectedRpmSource(TachInputTypes.Square);
            var flat = new SignalF(new float[1000]) { ScaleX = 1e-4, UnitX = StaticUnits.Time };
            for (int i = 0; i < flat.Data.Length; i++) flat.Data[i] = 2.2f;
            flat.Invalidate();
            tach.Update(flat);
            Assert.Equal(0.0, rpms[rpms.Count - 1]);
        }
    }
}
