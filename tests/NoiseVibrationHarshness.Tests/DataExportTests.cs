using System;
using System.IO;
using System.Linq;
using BrivaVik.Signals;
using NoiseVibrationHarshness.DataTypes;
using NoiseVibrationHarshness.Gui.TimeSignal;
using NoiseVibrationHarshness.Tach;
using NoiseVibrationHarshness.VehicleDetails;
using NoiseVibrationHarshness.Vibrations;
using NoiseVibrationHarshness.VibrationSettings;
using TorleLia.BrivaVik.Core.Units;
using Xunit;
using History = NoiseVibrationHarshness.SignalHistory.SignalHistory;
using Settings = NoiseVibrationHarshness.VibrationSettings.VibrationSettings;

namespace NoiseVibrationHarshness.Tests
{
    /// <summary>
    /// A recording (one accelerometer channel at 10 kHz, engine speed from a static value) exported from the
    /// time signal's context menu: CSV, a WAV file of one channel, and a zip of every channel's WAV.
    /// </summary>
    public class DataExportTests
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "nvh-export-" + Guid.NewGuid().ToString("N"));

        /// <summary>Records one second of a 100 Hz vibration at 3000 rpm and selects it, as a capture and a drag do.</summary>
        internal static InterfaceManager Record(out Settings settings, out char channel, out TachController tach)
        {
            AnalysisServices.Register();
            // The audio writer, as 019 MelnoZa's Bootstrap registers it.
            if (!Velbebex.SimpleIoC.Current.CanResolve<MelnoZa.Common.Interfaces.INAudioManager>())
                Velbebex.SimpleIoC.RegisterSingleton<MelnoZa.Common.Interfaces.INAudioManager, MelnoZa.Common.Audio.NAudioManager>();
            settings = new Settings(new AftermarketFeatures());
            settings.NvhHardwareConfiguration.SetDefaultConfiguration();
            var powertrain = new Powertrain(new TireCorrectionFactorsLookup(1.03));
            tach = new TachController(powertrain, null, settings)
            {
                RoadSpeedCalculator = new RoadSpeedCalculator(new VibrationController { Powertrain = powertrain })
            };
            tach.SetStaticRpm(3000);
            var history = new History(settings, tach, RoadSpeedUnits.Kph, null);
            var manager = new InterfaceManager(settings) { SignalHistory = history };
            history.SetIsCapturing(() => true);
            channel = settings.ChannelConfig.ConfigurationBehaviour.GetVibrationChannels(new NoValidation()).Single().ToString()[0];
            int position = settings.ChannelConfig.GetChannelIndex(channel);
            for (int n = 0; n < 10; n++)
            {
                var block = new SignalS(1000, 1e-4, 1.0);
                for (int i = 0; i < 1000; i++) block.Data[i] = (short)(8000 * Math.Sin(2 * Math.PI * 100 * (n * 1000 + i) * 1e-4));
                block.Invalidate();
                history.Concatenate(block, position);
                tach.Update(null);
            }
            history.SetIsCapturing(() => false);
            manager.ScrollData(0, 1.0);
            return manager;
        }

        [Fact]
        public void SelectionIsExportedAsCsvWavAndWavZip()
        {
            var manager = Record(out var settings, out var channel, out _);
            Directory.CreateDirectory(folder);

            var csv = Path.Combine(folder, "run.csv");
            using (var exporter = new TimeDomainCsvDataExporter(manager, settings))
                exporter.CreateFile(csv);
            var rows = File.ReadAllLines(csv);
            Assert.InRange(rows.Length, 9990, 10010);
            Assert.Contains("\"3000\"", rows[rows.Length / 2]);

            var wav = Path.Combine(folder, "run.wav");
            using (var exporter = new TimeDomainWavDataExporter(manager, settings, channel))
                exporter.CreateFile(wav);
            using (var reader = new NAudio.Wave.WaveFileReader(wav))
            {
                // Resampled to the history's audio rate.
                Assert.Equal(manager.SignalHistory.SampleRate, reader.WaveFormat.SampleRate);
                Assert.InRange(reader.TotalTime.TotalSeconds, 0.99, 1.01);
            }

            var zip = Path.Combine(folder, "run.zip");
            using (var exporter = new TimeDomainWavZipDataExporter(manager, settings))
                exporter.CreateFile(zip);
            using (var archive = new ICSharpCode.SharpZipLib.Zip.ZipFile(zip))
                Assert.Single(archive.Cast<ICSharpCode.SharpZipLib.Zip.ZipEntry>(), e => e.Name.EndsWith(".wav"));
        }

        /// <summary>Every CSV row carries its own sample time.</summary>
        [Fact]
        public void ExportedRowsKeepTheirTime()
        {
            var manager = Record(out var settings, out _, out _);
            Directory.CreateDirectory(folder);
            var csv = Path.Combine(folder, "times.csv");
            using (var exporter = new TimeDomainCsvDataExporter(manager, settings))
                exporter.CreateFile(csv);
            var rows = File.ReadAllLines(csv);
            Assert.NotEqual(rows[1].Substring(0, rows[1].IndexOf('"', 1)), rows[2].Substring(0, rows[2].IndexOf('"', 1)));
        }

        /// <summary>A recording trimmed to a selection that starts after the last gear change still starts with that gear.</summary>
        [Fact]
        public void TrimmedRecordingKeepsTheGearEngagedBeforeTheSelection()
        {
            var manager = Record(out var settings, out _, out _);
            Assert.NotEmpty(manager.SignalHistory.Gears);
            Assert.True(manager.SignalHistory.Gears.Last().X < 0.5);
            manager.ScrollData(0.5, 0.5);
            var trimmed = new TimeDomainPddataExporter(manager, settings).GetSavableSignalHistoryForSelectedRegion();
            Assert.Equal(manager.SignalHistory.Gears.Last().Y, trimmed.Gears.First().Y);
        }

        /// <summary>A steady level resampled up or down keeps that level to the last output sample.</summary>
        [Fact]
        public void ResamplingKeepsASteadyLevelToTheLastSample()
        {
            var steady = Enumerable.Repeat(1f, 10).ToArray();
            var up = NoiseVibrationHarshness.Gui.FrequencyTrackerBasic.AudioTools.PerformBasicAudioResampling(steady, 1.0, 1.4);
            Assert.Equal(13, up.Length);
            Assert.All(up, v => Assert.Equal(1.0, v, 4));
            var down = NoiseVibrationHarshness.Gui.FrequencyTrackerBasic.AudioTools.PerformBasicAudioResampling(steady, 3.0, 2.0);
            Assert.Equal(7, down.Length);
            Assert.All(down, v => Assert.Equal(1.0, v, 4));
        }

        /// <summary>
        /// ATFX: the recording is consolidated as AtfxExporter's write step does and saved through 012's
        /// writer. (AtfxExporter itself takes the plug-in object, whose constructor stops at BrivaVik's Grid:
        /// Lookup.IntConstants, a hidden value; the vehicle input is therefore given here.)
        /// </summary>
        [Fact]
        public void RecordingIsWrittenAsAtfxWithItsBinaryFile()
        {
            var manager = Record(out var settings, out _, out _);
            Directory.CreateDirectory(folder);
            var vehicle = new AtfxTools.WriterInput.Vehicle("Ford", "Focus", 2015, "WF0XXXGCDX1234567", AtfxTools.AtfxEnums.TransmissionType.Manual,
                null, null, 4, 0, "205/55R16", "205/55R16", 1.03, 3.82, 3.82, 0, 1, 0, 0, 0, 0,
                null, null, null, null, null, null, null, null, null, AtfxTools.AtfxEnums.PulleyRatioType.Diameter,
                new[] { 3.73, 2.05, 1.36, 1.03, 0.82 });

            var data = NoiseVibrationHarshness.AtfxExport.AtfxNvhDataConsolidator.GetNvhData(vehicle, manager.SignalHistory, manager, settings, "Static");
            var atfx = Path.Combine(folder, "run.atfx");
            AtfxTools.AtfxFileWriter.Save(new AtfxTools.AtfxFilenames(atfx, Path.ChangeExtension(atfx, "bin")), data,
                new AtfxTools.AtfxFileMetaData(AtfxExporter.GetCurrentUserName() ?? string.Empty, "MelnoZa", "1.0", "run.atfx", string.Empty));

            var xml = System.Xml.Linq.XDocument.Load(atfx).ToString();
            Assert.Contains("Focus", xml);
            Assert.True(new FileInfo(Path.ChangeExtension(atfx, "bin")).Length > 10000 * 2);
        }
    }
}
