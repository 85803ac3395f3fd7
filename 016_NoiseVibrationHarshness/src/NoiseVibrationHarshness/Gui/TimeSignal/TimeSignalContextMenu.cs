/*
 * Builds the right-click menu for a time signal view. It places or removes signal markers and
 * exports the selected data as CSV, as WAV per channel, or through a zip-producing WAV exporter
 * for all channels, or as a signal history handed to an injected callback. The CSV and WAV exports
 * share ExportData. It asks for a target file, runs the exporter's CreateFile on a background
 * thread while a modal marquee dialog blocks the UI, and deletes the file if the user cancels. The
 * owner must call SetSettings before RebuildChannelMenu or any export, set Host, and subscribe
 * StartExport and EndExport, which the export path invokes.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using MelnoZa.Common;
using Velbebex.Common;
using Velbebex.Common.Dal;
using BrivaVik;
using NoiseVibrationHarshness.Gui.TimeSignal.SignalViewMarkers;
using NoiseVibrationHarshness.Properties;
using NoiseVibrationHarshness.SignalHistory;
using NoiseVibrationHarshness.VibrationSettings;

namespace NoiseVibrationHarshness.Gui.TimeSignal
{
    internal sealed class TimeSignalContextMenu : ContextMenuStrip
    {
        private readonly ToolStripMenuItem _placeSignalMarker;

        private readonly ToolStripMenuItem _saveAsSignalExport;

        /// <summary>
        /// Receives a factory for the savable signal history rather than the history itself, so the
        /// history is only built if the receiver calls it.
        /// </summary>
        private readonly Action<Func<ISignalHistorySavable>> _signalHistoryUiDependencies;

        private readonly ToolStripMenuItem _timestampedSaveAsCsv;

        private readonly ToolStripMenuItem _removeSignalMarker;

        private readonly ToolStripMenuItem _wavExportMenu;

        private IVibrationSettings _settings;

        /// <summary>
        /// Backing field for ClickPoint; only its X is read, as the time position of a new marker.
        /// </summary>
        private PointD _range;


        public PointD ClickPoint
        {
            get => _range;
            set => _range = value;
        }

        public SignalTimeMarker SelectedMarker { get; set; }


        public InterfaceManager Host { get; set; }


        /// <summary>
        /// Raised from the background save thread with an action that closes the progress dialog,
        /// so a handler has to marshal that action onto the UI thread.
        /// </summary>
        public event Action<Action> StartExport;

        /// <summary>
        /// Raised with false just before the save thread starts and with true when the progress
        /// dialog is closing.
        /// </summary>
        public event Action<bool> EndExport;

        public event Func<string> GetLastValidSaveDirectory;


        public TimeSignalContextMenu(
            Action<Func<ISignalHistorySavable>> signalHistoryUiDependencies)
        {

            _signalHistoryUiDependencies = signalHistoryUiDependencies;
            _saveAsSignalExport = new ToolStripMenuItem(Resources.ExportToPdDataMenu)
            {
                AutoSize = true
            };
            _saveAsSignalExport.Click += ExportSignalHistory;
            _placeSignalMarker = new ToolStripMenuItem(Resources.PlaceSignalMarkerText)
            {
                AutoSize = true
            };
            _placeSignalMarker.Click += PlaceSignalMarkerClicked;
            _timestampedSaveAsCsv = new ToolStripMenuItem(Resources.ExportToCsvMenu)
            {
                AutoSize = true
            };
            _timestampedSaveAsCsv.Click += ExportAsCsv;
            _removeSignalMarker = new ToolStripMenuItem(Resources.RemoveMarkerText)
            {
                AutoSize = true
            };
            _removeSignalMarker.Click += RemoveSignalMarkerClicked;
            _wavExportMenu = new ToolStripMenuItem(Resources.ExportToWavMenu)
            {
                AutoSize = true,
                DropDown = { AutoSize = true }
            };
            Items.Add(_placeSignalMarker);
            Items.Add(_removeSignalMarker);
            Items.Add(_timestampedSaveAsCsv);
            Items.Add(_saveAsSignalExport);
            Items.Add(_wavExportMenu);
        }

        /// <summary>
        /// Leaves the signal history export item untouched; only SetExportEnabled toggles that one.
        /// </summary>
        public void DisableItems()
        {
            _placeSignalMarker.Enabled = false;
            _removeSignalMarker.Enabled = false;
            _timestampedSaveAsCsv.Enabled = false;
            _wavExportMenu.Enabled = false;
        }

        public void SaveInProgressChanged(bool enable)
        {
            _placeSignalMarker.Enabled = enable;
        }

        public void InitialDirectoryProvider(bool enable)
        {
            _removeSignalMarker.Enabled = enable;
        }

        /// <summary>
        /// The first flag drives all three export entries together.
        /// </summary>
        public void SetExportEnabled(bool enableSelection, bool enableAllSelected)
        {
            _timestampedSaveAsCsv.Enabled = enableSelection;
            _saveAsSignalExport.Enabled = enableSelection;
            _wavExportMenu.Enabled = enableSelection;
        }

        public void SetSettings(IVibrationSettings settings)
        {
            _settings = settings;
        }


        /// <summary>
        /// Rebuilds the WAV submenu from the current channel configuration. The entries are "export
        /// all", a separator, and one entry per enabled channel whose tag is not 'S'. With enabled
        /// tags 'A', 'B' and 'S' this gives four items: "export all", the separator and two channel
        /// entries.
        /// </summary>
        public void RebuildChannelMenu()
        {
            var configuration = _settings.ChannelConfig;
            var enabledChannels = configuration.ConfigurationBehaviour.GetCurrentConfiguration().ToArray();
            // ToolStripItemCollection.Clear does not dispose the removed items, so the old entries
            // are disposed first.
            _wavExportMenu.DropDownItems.OfType<IDisposable>().ToList().ForEach(d => d.Dispose());
            _wavExportMenu.DropDownItems.Clear();
            var exportAll = new ToolStripMenuItem(Resources.ExportAllToWavMenu)
            {
                AutoSize = true
            };
            exportAll.Click += ExportAllClicked;
            _wavExportMenu.DropDownItems.Add(exportAll);
            _wavExportMenu.DropDownItems.Add(new ToolStripSeparator());
            foreach (var channel in enabledChannels.Where(channel => channel.Enabled && channel.Tag != 'S'))
            {
                // The tag is copied into a local that the click lambda captures, so each entry
                // exports its own channel.
                var c = channel.Tag;
                var channelExport = new ToolStripMenuItem("Channel " + configuration.GetChannelLetter(c)) { AutoSize = true };
                channelExport.Click += (o, eventArgs) =>
                {
                    using (var exporter = new TimeDomainWavDataExporter(Host,
                               _settings, c))
                        ExportData(exporter);
                };
                _wavExportMenu.DropDownItems.Add(channelExport);
            }
        }

        /// <summary>
        /// This export bypasses ExportData: no file dialog or progress form is shown here, and the
        /// callback receives the exporter's method.
        /// </summary>
        private void ExportSignalHistory(object sender, EventArgs e)
        {
            var exporter = new TimeDomainPddataExporter(Host, _settings);
            _signalHistoryUiDependencies?.Invoke(exporter.GetSavableSignalHistoryForSelectedRegion);
        }

        private void ExportAsCsv(object sender, EventArgs eventArgs)
        {
            using (var exporter = new TimeDomainCsvDataExporter(Host, _settings))
                ExportData(exporter);
        }

        /// <summary>
        /// Shared save path for the CSV and WAV exporters; the caller owns and disposes the
        /// exporter once this returns.
        /// </summary>
        private void ExportData(ITimeDomainDataExporter exporter)
        {
            // Returning here shows no dialog and raises no events.
            if (Host == null) { return; }
            // For an extension "csv" this gives the filter "(*.csv)|*.csv" and the default
            // extension ".csv".
            var fileFilter = "(*." + exporter.FileExtension + ")|*." + exporter.FileExtension;
            var dialog = new SaveFileDialog
            {
                AddExtension = true,
                Filter = fileFilter,
                DefaultExt = "." + exporter.FileExtension
            };
            var setupDefaultFileLocation = GetSaveDirectory();
            dialog.InitialDirectory = setupDefaultFileLocation;
            // The exporter proposes a file name based on the chosen directory.
            dialog.FileName = exporter.GetNextValidFilename(setupDefaultFileLocation);

            // A cancelled dialog ends the export before anything is written or any event is
            // raised.
            if (dialog.ShowDialog() != DialogResult.OK) { return; }
            using (var progressBarMarquee = new IndicatorForm())
            {
                var cancelSave = false;
                // The thread is created before the cancel handler is attached because that handler
                // aborts it.
                var saveThread = new Thread(SaveThread);
                EndExport(false);
                progressBarMarquee.Cancel += ProgressBarMarqueeOnCancel;
                progressBarMarquee.StartPosition = FormStartPosition.CenterParent;
                progressBarMarquee.Height = 150;
                progressBarMarquee.Style = ProgressBarStyle.Marquee;
                progressBarMarquee.Message = AppResources.GetString("Message_Saving", false, false);
                progressBarMarquee.Closing += ProgBarMarqueeOnClosing;
                // The thread must start before ShowDialog, which blocks until the save thread's
                // finally block closes the dialog through StartExport.
                saveThread.Start();
                progressBarMarquee.ShowDialog();

                void ProgBarMarqueeOnClosing(object o, System.ComponentModel.CancelEventArgs e)
                {
                    EndExport(true);
                }

                void ProgressBarMarqueeOnCancel(object o, EventArgs eventArgs)
                {
                    cancelSave = true;
                    Tracer.WriteLine(TraceLevel.Info, "File saving routine cancelled", true);
                    // Aborting raises ThreadAbortException inside SaveThread, which is traced
                    // there; the finally block still runs and closes the dialog.
                    saveThread.Abort();
                }

                void SaveThread()
                {
                    try
                    {
                        exporter.CreateFile(dialog.FileName);
                    }
                    catch (ThreadAbortException ex)
                    {
                        Tracer.WriteException(TraceLevel.Error, "File saving thread unexpectedly aborted. Quite possible the user cancelled the save.", ex, true);
                        return;
                    }
                    catch (OutOfMemoryException)
                    {
                        // A file too large to build in memory gets its own message naming the
                        // extension.
                        MessageBox.Show(string.Format(Resources.ExportTooLargeMessage, "." + exporter.FileExtension), Resources.ExportAlertTitle, MessageBoxButtons.OK);
                        return;
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(string.Format(MelnoZa.Common.Properties.Resources.TimeSignalContextMenu_ExportFile_Unable_to_save_file_error_, ex.Message), Resources.ExportAlertTitle,
                            MessageBoxButtons.OK);
                        Tracer.WriteException(TraceLevel.Error, "File saving exception occurred", ex, true);
                    }
                    finally
                    {
                        // Runs after success, any caught failure or an abort, so the dialog's
                        // close request is issued on every path.
                        StartExport(() =>
                        {
                            if (progressBarMarquee != null)
                                progressBarMarquee.Close();
                        });
                    }
                }

                // Reached only after the dialog has closed; cancelSave was set by the cancel
                // handler, and the file it names may be partly written.
                if (cancelSave)
                {
                    try
                    {
                        File.Delete(dialog.FileName);
                    }
                    catch (Exception)
                    {
                        // A failed delete is only traced; the export still ends normally.
                        Tracer.WriteLine(TraceLevel.Info, $"Could not delete {exporter.FileExtension} file after exporting was cancelled: {dialog.FileName}", true);
                    }
                }
            }
        }

        /// <summary>
        /// Backs the "export all" entry built by RebuildChannelMenu.
        /// </summary>
        private void ExportAllClicked(object sender, EventArgs eventArgs)
        {
            using (var exporter = new TimeDomainWavZipDataExporter(Host, _settings))
                ExportData(exporter);
        }

        private string GetSaveDirectory()
        {
            if (GetLastValidSaveDirectory != null)
                return GetLastValidSaveDirectory();
            else
                return string.Empty;
        }

        private void RemoveSignalMarkerClicked(object sender, EventArgs eventArgs)
        {
            // Both a host and a marker chosen by the view are required; otherwise the click does
            // nothing.
            if (Host != null && SelectedMarker != null)
                    Host.RemoveSignalMarker(SelectedMarker.SignalMark);
        }

        private void PlaceSignalMarkerClicked(object sender, EventArgs eventArgs)
        {
            // Uses only the X of the last click point as the marker's time.
            Host?.PlaceSignalMark(_range.X);
        }
    }
}
