/*
 * Converts every .pssx file in a source folder into another file type in a target folder, driven
 * by command-line arguments and reporting to the parent process's console. Run checks the
 * arguments and folders. For each file it copies it to a temp file, reads the header from that
 * copy, loads the original through the reactive loader, and saves the loaded waveform through a
 * SaveFileManager. Loading and saving finish asynchronously, so Run blocks on two AutoResetEvents
 * that the AmResumeRequested and SaveCompleted handlers signal, handling files strictly one after
 * another. Files that cannot be read, carry references or fail to load are collected and listed at
 * the end, with a count of converted ones.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using Velbebex.Helpers.Extensions.Enumerable;
using Velbebex.Helpers.Files;
using Velbebex.Helpers.Files.CSV;
using Velbebex.MVVM.Resources;
using Velbebex.GarraRio;
using Velbebex.GarraRio.CircularDataBuffer.IdCollections;
using Velbebex.GarraRio.FileHandling;
using Velbebex.GarraRio.Reactive.SaveLoad;
using Velbebex.GarraRio.Reactive.SaveLoad.Interfaces;
using Velbebex.GarraRio.Reactive.SaveLoad.Loading;
using Velbebex.GarraRio.Reactive.SaveProcess;

namespace ConverterSupport
{
    internal sealed class BatchConverter
    {
        /// <summary>
        /// Signalled by the SaveCompleted handler and waited on after each Save; as an
        /// AutoResetEvent it releases that one wait and resets, so each file needs a fresh signal,
        /// and a signal raised before the wait stays set and is not lost.
        /// </summary>
        private readonly AutoResetEvent _savingFinishedWaiter;
        /// <summary>
        /// Same pattern for loading: set from the AmResumeRequested handler and waited on after
        /// each LoadFile that returns true.
        /// </summary>
        private readonly AutoResetEvent _loadingFinishedWaiter;

        public BatchConverter()
        {
            _savingFinishedWaiter = new AutoResetEvent(false);
            _loadingFinishedWaiter = new AutoResetEvent(false);
        }

        /// <summary>
        /// Expects exactly five arguments, of which indices 1 to 3 are read as source folder,
        /// target folder and target type; any other count prints an error and returns. Blocks the
        /// calling thread for the whole batch, since it waits on the load and save events once per
        /// file.
        /// </summary>
        internal void Run(string[] arguments, IPrepareSaveAndSendToServer prepareSaveServer)
        {
            var saveAndUploadProcess = prepareSaveServer.Reactive;
            var localizer = Velbebex.MVVM.IoC.VelbebexIoC.Default.Resolve<Localizer>("VelnoNex");
            // Attaches to the parent's console before writing anything, so output reaches the
            // shell that started the program; every exit path calls EndConsole to detach again.
            StartConsole();
            Console.WriteLine();

            if (arguments.Length != 5)
            {
                WriteErrorLine(localizer.GetString("ConversionToolNotEnoughArgumentsLong"));
                EndConsole();
                // Early returns happen before any event subscription, so only the console needs
                // releasing here.
                return;
            }

            var sourceFolder = arguments[1];
            var targetFolder = arguments[2];
            var csvType = arguments[3];

            if (!Directory.Exists(sourceFolder))
            {
                WriteErrorLine(localizer.GetString("ConversionToolInvalidInputFolder"));
                EndConsole();
                return;
            }

            if (!Directory.Exists(targetFolder))
            {
                WriteErrorLine(localizer.GetString("ConversionToolInvalidTargetFolder"));
                EndConsole();
                return;
            }

            // csvType is both parsed into the save file type here and used literally as the output
            // extension further down.
            var fileType = FileExtensions.GetFileType(csvType);
            if (!FileExtensions.IsValidBatchConversionType(fileType))
            {
                WriteErrorLine(localizer.GetString("ConversionToolNotValidVelbebexFileExtension"));
                EndConsole();
                return;
            }

            // Only the top level of the source folder is searched; files in subfolders are not
            // picked up.
            var filesToConvert = Directory.GetFiles(sourceFolder, "*.pssx");
            var loadedFileType = default(GarraRioFileType);

            Console.WriteLine(localizer.GetString("ConversionToolFilesFound"), filesToConvert.Length);
            var saveManager = new SaveFileManager();
            // Handlers are attached once for the whole batch and removed in finally, so an
            // exception midway does not leave them on the shared loader.
            saveManager.SaveCompleted += ReactiveSaveFileManager_SaveCompleted;
            saveAndUploadProcess.Loader.AmResumeRequested += ReactiveLoadFileManager_AmResumeRequested;

            var failedToConvertFiles = new List<string>();
            try
            {
                foreach (var fileToConvert in filesToConvert)
                {
                    var fileName = Path.GetFileName(fileToConvert);
                    // The shown position is one-based: the first path has IndexOf 0 and prints as
                    // 1 of N.
                    Console.Write(localizer.GetString("ConversionToolConvertingFile"),
                        filesToConvert.IndexOf(fileToConvert) + 1, filesToConvert.Length, fileName);

                    var tempFileToCopy = Velbebex.Common.Caching.TempFiles.GetTempFileName();
                    // With csvType ".csv", for example, "run.pssx" becomes "run.csv"; Replace
                    // swaps every occurrence of ".pssx" in the name.
                    var outputFileName = fileName.Replace(".pssx", csvType);
                    var outputPath = Path.Combine(targetFolder, outputFileName);

                    var buffer = new byte[65536];

                    using (var tempFile = File.OpenRead(fileToConvert))
                    using (var writeFile = File.Create(tempFileToCopy))
                    {
                        var endOfFile = false;
                        // Copies the source in 64 KB chunks; the last Read returns 0, which ends
                        // the loop, and the zero-length Write that follows adds nothing.
                        while (!endOfFile)
                        {
                            var read = tempFile.Read(buffer, 0, buffer.Length);
                            if (read <= 0)
                                endOfFile = true;

                            writeFile.Write(buffer, 0, read);
                        }
                    }

                    bool containsReferences;
                    // The header is parsed from the temp copy, and a header without a
                    // ContainsReferences setting counts as false.
                    using (var openFile = File.OpenRead(tempFileToCopy))
                    {
                        var fileHeader = new FileHeaderReader();
                        try
                        {
                            fileHeader.Read(openFile);
                            containsReferences = fileHeader.Settings.GetBool("ContainsReferences", false);
                        }
                        catch (Exception)
                        {
                            WriteErrorLine(localizer.GetString("ConversionToolCannotRead"));
                            failedToConvertFiles.Add(fileName);
                            continue;
                        }
                    }

                    // Files whose header flags references are reported and counted as failed
                    // without being loaded.
                    if (containsReferences)
                    {
                        WriteErrorLine(localizer.GetString("ConversionToolNoRefButContainsRef"));
                        failedToConvertFiles.Add(fileName);
                        continue;
                    }

                    // A true result is followed by waiting for AmResumeRequested, and only then is
                    // LoadedWaveform read from prepareSaveServer.
                    if (!saveAndUploadProcess.Loader.LoadFile(LoadFileSettings.CreateFromProgress(fileToConvert, false),
                            ref loadedFileType, true))
                    {
                        WriteErrorLine(localizer.GetString("ConversionToolCannotRead"));
                        failedToConvertFiles.Add(fileName);
                        continue;
                    }

                    // No timeout: if the loader never raises AmResumeRequested, the batch stops
                    // here.
                    _loadingFinishedWaiter.WaitOne();

                    var loadedWaveform = prepareSaveServer.LoadedWaveform;
                    saveManager.SetWaveform(loadedWaveform);

                    // Saves with the type parsed from the arguments, without the large image or
                    // reference channels, and without changing the last-used path.
                    var saveOptions = new FileSaveOptions();
                    saveOptions.FileType = fileType;
                    saveOptions.SavePreference = SavePreference.SaveAlways;
                    saveOptions.AttachLargeImage = false;
                    saveOptions.AttachReferenceChannels = false;
                    saveOptions.SetLastFilePath = false;
                    saveOptions.ReadOnly = false;

                    var waveformItem = (WaveformItem)loadedWaveform;
                    // The requested buffers are built from a one-element array holding the last
                    // buffer's index (the latest capture), together with the waveform's buffers.
                    saveOptions.RequestedBuffers =
                        new BufferIdCollection(new[] {waveformItem.Buffers.Count - 1}, waveformItem.Buffers);

                    saveManager.Save(outputPath, saveOptions);
                    // Also waits without a timeout; the SaveCompleted arguments are not inspected,
                    // so any completion is reported as converted.
                    _savingFinishedWaiter.WaitOne();
                    Console.ForegroundColor = ConsoleColor.Green;
                    Console.WriteLine(localizer.GetString("ConversionToolFileConverted"));
                    Console.ForegroundColor = ConsoleColor.Gray;
                }

                if (failedToConvertFiles.Count > 0)
                {
                    Console.WriteLine();
                    WriteErrorLine(localizer.GetString("ConversionToolErrorAttempting"));
                    foreach (var failedConversion in failedToConvertFiles)
                        WriteErrorLine("           " + failedConversion);
                }

                // Converted is total minus failures; 10 files with 2 failures report 8 converted.
                var convertedFiles = filesToConvert.Length - failedToConvertFiles.Count;
                Console.WriteLine();
                Console.WriteLine(localizer.GetString("ConversionToolConvertedFiles"), convertedFiles,
                    failedToConvertFiles.Count);
            }
            finally
            {
                // Detaches the console and removes both handlers whether the loop finished or
                // threw.
                EndConsole();
                saveManager.SaveCompleted -= ReactiveSaveFileManager_SaveCompleted;
                saveAndUploadProcess.Loader.AmResumeRequested -= ReactiveLoadFileManager_AmResumeRequested;
            }
        }

        /// <summary>
        /// Only the signal matters; the enabledWaveforms argument is not used.
        /// </summary>
        private void ReactiveLoadFileManager_AmResumeRequested(
            System.Collections.Generic.ICollection<IWaveformItem> enabledWaveforms)
        {
            _loadingFinishedWaiter.Set();
        }

        private void ReactiveSaveFileManager_SaveCompleted(object s, SaveCompletedEventArgs e)
        {
            _savingFinishedWaiter.Set();
        }

        /// <summary>
        /// Prints in red, then restores gray, the same colour the success line resets to.
        /// </summary>
        private void WriteErrorLine(string log)
        {
            Console.ForegroundColor = ConsoleColor.Red;
            Console.WriteLine(log);
            Console.ForegroundColor = ConsoleColor.Gray;
        }

        #region Close Console

        [DllImport("kernel32.dll", EntryPoint = "AttachConsole")]
        private static extern bool AttachConsole(uint dwProcessId);

        [DllImport("kernel32.dll", EntryPoint = "FreeConsole")]
        private static extern bool FreeConsole();

        /// <summary>
        /// Detaches the process from the console attached by StartConsole.
        /// </summary>
        private void EndConsole()
        {
            FreeConsole();
        }

        private void StartConsole()
        {
            // uint.MaxValue is the Win32 value that selects the parent process's console; the
            // returned bool is not checked.
            AttachConsole(uint.MaxValue);
        }

        #endregion
    }
}
