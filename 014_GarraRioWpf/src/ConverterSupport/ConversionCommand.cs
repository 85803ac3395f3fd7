/*
 * Checks that one waveform file can be loaded and then saved again, reporting Succeeded, Failed or
 * Skipped. Execute hands Convert to the resolved synchronizer's background invoker and blocks on
 * its Result, so the caller waits for the whole check. Convert loads the file through the reactive
 * loader, then saves the loaded waveform with all its buffers back to the same path through the
 * reactive saver, waiting up to 60 seconds for the save callback. Each step is logged through the
 * reactive tracer.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Velbebex.Helpers.Files;
using Velbebex.MVVM.Interfaces;
using Velbebex.GarraRio;
using Velbebex.GarraRio.CircularDataBuffer.IdCollections;
using Velbebex.GarraRio.FileHandling;
using Velbebex.GarraRio.Reactive.SaveLoad;
using Velbebex.GarraRio.Reactive.SaveLoad.Interfaces;
using Velbebex.GarraRio.Reactive.SaveLoad.Loading;
using Velbebex.GarraRio.Reactive.SaveProcess;

namespace ConverterSupport
{
    internal sealed class ConversionCommand
    {
        private const string Name = "Command Line File Conversion Tool";

        public enum ConversionResult
        {
            Failed,
            Succeeded,
            Skipped
        }

        /// <summary>
        /// Reading Result blocks the calling thread until Convert has returned in the background.
        /// </summary>
        internal ConversionResult Execute(string filePath, IPrepareSaveAndSendToServer saver)
        {
            var result = Velbebex.MVVM.IoC.VelbebexIoC.Default.Resolve<ISynchronizer>("Synchronizer")
                .InvokeInBackgroundAsync<ConversionResult>(() => Convert(filePath, saver), null).Result;
            Trace($"Conversion finished with result {result}.");
            return result;
        }

        /// <summary>
        /// Loading must happen first, because the save step reads LoadedWaveform set by that load.
        /// A file that does not load is Skipped, a save that fails is Failed, and a load and save that
        /// both work are Succeeded.
        /// </summary>
        private ConversionResult Convert(string filePath, IPrepareSaveAndSendToServer saver)
        {
            Trace("Conversion Tool - Attempting conversion of file " + filePath + ".");

            if (!IsFromCorrectVersion(filePath, saver))
                return ConversionResult.Skipped;

            if (!IsConversionValid(filePath, saver))
                return ConversionResult.Failed;

            return ConversionResult.Succeeded;
        }

        private bool IsFromCorrectVersion(string filePath, IPrepareSaveAndSendToServer saver)
        {
            Trace("Conversion Tool - Checking if the file is from correct GarraRio version.");
            var loadProcess = saver.Reactive.Loader;
            var fileType = default(GarraRioFileType);
            // A false load result and a load that leaves LoadedWaveform null both return false, so
            // Convert reports the file as Skipped rather than Failed.
            if (!loadProcess.LoadFile(LoadFileSettings.CreateFromProgressAndUserPaths(filePath, true, false),
                    ref fileType, false))
            {
                Trace("Conversion Tool - Incorrect file version!");
                return false;
            }

            if (saver.LoadedWaveform == null)
            {
                Trace("Conversion Tool - No waveforms found in file!");
                return false;
            }

            Trace("Conversion Tool - File loaded.");
            return true;
        }

        private bool IsConversionValid(string filePath, IPrepareSaveAndSendToServer saver)
        {
            var timeout = TimeSpan.FromSeconds(60);
            // Signalled from SavedCallback; saveSucceeded is written before Set, so once WaitOne
            // returns it holds the callback's value.
            var completion = new AutoResetEvent(false);
            var saveSucceeded = false;
            var waveform = (WaveformItem)saver.LoadedWaveform;

            // Every buffer is requested, so three buffers give indices 0, 1 and 2, and the file is
            // saved back to its own path.
            var saveOptions = new FileSaveOptions
            {
                FileGuid = Guid.Empty,
                ReadOnly = true,
                SetLastFilePath = false,
                PushToRecentFiles = false,
                RequestedBuffers =
                    new BufferIdCollection(Enumerable.Range(0, waveform.Buffers.Count), waveform.Buffers),
                SavedCallback = saved =>
                {
                    saveSucceeded = saved;
                    completion.Set();
                },
                ReportProgress = true
            };

            var saveProcess = saver.Reactive.Saver;
            Trace($"Conversion Tool - Attempting save around {waveform.Buffers.Count} waveforms.");
            saveProcess.Save(filePath, saveOptions);
            Trace("Waiting for the save to complete.");
            // If the callback has not run within 60 seconds, the check fails even if the save
            // finishes later.
            if (!completion.WaitOne(timeout))
            {
                Trace($"Conversion Tool - Failed to save in time! ({timeout.TotalSeconds} s)");
                return false;
            }

            if (!saveSucceeded)
            {
                Trace("Save did not succeed.");
                return false;
            }

            Trace("Conversion Tool - Conversion was successful.");
            return true;
        }

        /// <summary>
        /// Every message is written at Info level with the "Conversion Tool - " prefix.
        /// </summary>
        private void Trace(string message)
        {
            Velbebex.Common.Types.Tracer.ReactiveTracer.WriteLine(TraceLevel.Info, "Conversion Tool - " + message);
        }

        public override string ToString()
        {
            return "Conversion Tool";
        }
    }
}
