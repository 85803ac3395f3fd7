/*
 * Round-trips captures through .pssx files. Captures from ScopeStandIn, or waveforms built by
 * SaveCapture, are saved and then loaded by the menu's loader, the command-line opener and the
 * converters, and compared buffer by buffer with AssertSameBuffers. Each test writes into its own
 * temporary folder. The batch test sends the converter's console output to a StringWriter and
 * back. The one-file test registers a synchronizer on Rx's ImmediateScheduler, so the conversion's
 * work runs on the test's thread.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive.Concurrency;
using Velbebex.GarraRio.CircularDataBuffer;
using Velbebex.GarraRio.FileHandling;
using Velbebex.GarraRio.Reactive.SaveLoad;
using Velbebex.GarraRio.Reactive.SaveLoad.Interfaces;
using Velbebex.Helpers.Files;
using Velbebex.Helpers.Files.CSV;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Interfaces;
using Xunit;

namespace Velbebex.GarraRio.Tests
{
    /// <summary>
    /// The .pssx files: saved and opened from the menu and the command line, GarraRio.exe's batch conversion
    /// (/csit) and its one-file conversion (ConversionCommand).
    /// </summary>
    [Collection("Scope stand-in")]
    public class FileTests : IDisposable
    {
        private readonly TempFolder _folder = new TempFolder();

        public void Dispose()
        {
            _folder.Dispose();
        }

        [Fact]
        public void ACaptureSavedFromTheMenu_OpensAgainFromTheMenuAndFromTheCommandLine()
        {
            var path = _folder.File("capture.pssx");
            WaveformItem captured;
            using (var scope = new ScopeStandIn())
            {
                var controller = new DeviceController();
                ScopeStandIn.SetUp(controller.ScopeModel);
                controller.Connect(scope.Device);
                // Two captures give the saved waveform two buffers to compare after loading.
                controller.Capture(TimeSpan.FromSeconds(5));
                controller.Capture(TimeSpan.FromSeconds(5));
                captured = controller.ScopeModel.Waveform;

                bool? saved = null;
                // SetLastFilePath makes the saver record the path, and SavedCallback reports the
                // outcome, which is true here.
                controller.Reactive.Saver.Save(path, new FileSaveOptions { FileType = GarraRioFileType.Pssx, SetLastFilePath = true, SavedCallback = result => saved = result });
                Assert.True(saved);
                Assert.Equal(path, controller.Reactive.LastFilePath);
            }

            var menu = new DeviceController();
            var fileType = GarraRioFileType.NoType;
            var resumed = new List<IWaveformItem>();
            menu.Reactive.Loader.AmResumeRequested += waveforms => resumed.AddRange(waveforms);
            // Loading sets fileType through its ref argument and raises AmResumeRequested with the
            // one loaded waveform.
            Assert.True(menu.ScopeModel.ProgressiveScopeFileModel.LoadFilterFromLegacyOrSingleFileFormat(LoadFileSettings.CreateFromProgress(path, true), ref fileType, true));
            Assert.Equal(GarraRioFileType.Pssx, fileType);
            Assert.Equal(new IWaveformItem[] { menu.ScopeModel.Waveform }, resumed);
            AssertSameBuffers(captured, menu.ScopeModel.Waveform);
            // The file's settings come back with it.
            Assert.Equal(10, menu.ScopeModel.Channels[1].ProbeScaling);
            Assert.Equal(50, menu.ScopeModel.Channels[1].Range);
            Assert.Equal("A", menu.ScopeModel.Trigger.Source);

            var commandLine = new DeviceController();
            // The /uninstall switch is passed over; the capture still opens, and only its path
            // joins the recent files.
            Reactive.SaveLoad.FileHandling.OpenFiles(new[] { "/uninstall", path }, null, commandLine.ScopeModel);
            AssertSameBuffers(captured, commandLine.ScopeModel.Waveform);
            Assert.Equal(path, commandLine.Reactive.RecentFiles.Single());
        }

        [Fact]
        public void BatchConversion_WritesTheLatestBufferOfEachCaptureInTheFolderAsCsv()
        {
            SaveCapture("first.pssx", 1.0);
            SaveCapture("second.pssx", 2.0);
            var target = _folder.File("csv");
            Directory.CreateDirectory(target);

            // GarraRio.exe's /csit path (App.InitialiseCommon): its BatchConverter, on the start's localizer and
            // device controller, writing to the console.
            Velbebex.ViewModels.Bootstrap.RegisterFundamentalTypes();
            var console = Console.Out;
            var output = new StringWriter();
            // Console output is captured for the summary line and restored in finally even if the
            // run throws.
            Console.SetOut(output);
            try
            {
                new ConverterSupport.BatchConverter().Run(new[] { "/csit", _folder.Path, target, ".csv", "x" }, new DeviceController());
            }
            finally
            {
                Console.SetOut(console);
            }

            // Both .pssx files convert, and the csv subfolder inside the source folder is not
            // counted.
            Assert.EndsWith("2 files converted, 0 failed.", output.ToString().Trim());
            // The latest buffer of "second" holds 2 V on A and -2 V on B, its trigger at sample 1.
            Assert.Equal(new[] { "Time (s),A (V),B (V)", "-1E-06,2,-2", "0,2,-2", "1E-06,2,-2" }, File.ReadAllLines(Path.Combine(target, "second.csv")));
            // Row 2 of first.csv is the trigger sample at time 0, with 1 V on A and -1 V on B.
            Assert.Equal("0,1,-1", File.ReadAllLines(Path.Combine(target, "first.csv"))[2]);
        }

        [Fact]
        public void BatchConversion_RefusesAnUnknownTypeAndAFileThatIsNoCapture()
        {
            Assert.Equal(GarraRioFileType.NoType, FileExtensions.GetFileType(".xyz"));
            // .xyz maps to NoType, which batch conversion does not accept.
            Assert.False(FileExtensions.IsValidBatchConversionType(FileExtensions.GetFileType(".xyz")));

            var unreadable = _folder.File("unreadable.pssx");
            File.WriteAllText(unreadable, "not a capture");
            using (var stream = File.OpenRead(unreadable))
                Assert.ThrowsAny<Exception>(() => new FileHeaderReader().Read(stream));

            var controller = new DeviceController();
            var resumed = false;
            controller.Reactive.Loader.AmResumeRequested += waveforms => resumed = true;
            var loadedType = default(GarraRioFileType);
            // Loading the text file fails: LoadFile returns false, no resume is requested and no
            // waveform is loaded.
            Assert.False(controller.Reactive.Loader.LoadFile(LoadFileSettings.CreateFromProgress(unreadable, false), ref loadedType, true));
            Assert.False(resumed);
            Assert.Null(controller.LoadedWaveform);
        }

        [Fact]
        public void OneFileConversion_ResavesAFileInPlace_AndTellsAFailedLoadFromAFailedSave()
        {
            // GarraRio.exe's ConversionCommand, on the synchronizer the start registers.
            Velbebex.MVVM.IoC.VelbebexIoC.Default.Register<ISynchronizer, Synchronizer>()
                .Factory(type => new Synchronizer(ImmediateScheduler.Instance, ImmediateScheduler.Instance, Velbebex.ViewModels.Bootstrap.SynchronizedExceptionHandler, 0));
            var path = SaveCapture("capture.pssx", 1.0);
            var controller = new DeviceController();
            var command = new ConverterSupport.ConversionCommand();

            // A path that does not exist is Skipped rather than Failed.
            Assert.Equal(ConverterSupport.ConversionCommand.ConversionResult.Skipped, command.Execute(_folder.File("missing.pssx"), controller));

            Assert.Equal(ConverterSupport.ConversionCommand.ConversionResult.Succeeded, command.Execute(path, controller));
            var header = new FileHeaderReader();
            using (var stream = File.OpenRead(path))
                header.Read(stream);
            // The resaved header marks the file ReadOnly and keeps its two buffers, and the
            // conversion adds nothing to the recent files.
            Assert.True(header.Settings.GetBool("ReadOnly", false));
            Assert.Equal(2, header.Settings.GetInt("Buffers", 0));
            Assert.Empty(controller.Reactive.RecentFiles);

            // The file loads, but another holds it open for reading only, so the save cannot write it.
            using (File.Open(path, FileMode.Open, FileAccess.Read, FileShare.Read))
                Assert.Equal(ConverterSupport.ConversionCommand.ConversionResult.Failed, command.Execute(path, controller));
        }

        /// <summary>
        /// Saves a capture of two buffers of three samples each, the trigger at sample 1: A holds 0 V then
        /// <paramref name="volts"/>, B the negatives.
        /// </summary>
        private string SaveCapture(string name, double volts)
        {
            // The settings come from a fresh controller's scope model.
            var waveform = new WaveformItem(new DeviceController().ScopeModel.GetSettings(), 4);
            // With a 1 µs interval and the trigger at index 1, the three samples fall at -1, 0 and
            // 1 µs, which become the CSV's times.
            foreach (var level in new[] { 0.0, volts })
                waveform.Buffers.Add(new WaveformBuffer(1e-6, 1, new[]
                {
                    new ChannelSamples("A", "V", new[] { level, level, level }),
                    new ChannelSamples("B", "V", new[] { -level, -level, -level })
                }));

            var path = _folder.File(name);
            // The manager saves the waveform handed to SetWaveform, so that call comes first.
            var manager = new SaveFileManager();
            manager.SetWaveform(waveform);
            manager.Save(path, new FileSaveOptions { FileType = GarraRioFileType.Pssx });
            return path;
        }

        private static void AssertSameBuffers(WaveformItem expected, WaveformItem actual)
        {
            Assert.Equal(expected.Buffers.Count, actual.Buffers.Count);
            // Zip stops at the shorter list, so the counts are compared first. Names and units are
            // joined per channel, and the samples are flattened in channel order.
            foreach (var (e, a) in expected.Buffers.Zip(actual.Buffers, (e, a) => (e, a)))
            {
                Assert.Equal(e.SampleInterval, a.SampleInterval);
                Assert.Equal(e.TriggerIndex, a.TriggerIndex);
                Assert.Equal(e.Channels.Select(c => c.Name + c.Unit), a.Channels.Select(c => c.Name + c.Unit));
                Assert.Equal(e.Channels.SelectMany(c => c.Samples), a.Channels.SelectMany(c => c.Samples));
            }
        }
    }
}
