/*
 * Base implementation of the plugin contract as a WinForms UserControl. Every capability flag
 * reports false, and the operations they guard do nothing, return null or throw
 * NotSupportedException, so a derived plugin overrides a flag together with its operation. The
 * main logic checks intelligent probes. GetIntelligentProbeErrorMessage compares each new set of
 * per-channel probe statuses with the previous set and calls StopCollecting on a change. It also
 * builds an error text for disallowed probes, recalibrates allowed ones through the converter, and
 * then lets ShowIntelligentProbeStateChangeIfRequired show any pending in-flight warning. Derived
 * classes steer this through AllowedIntelligentProbes and the changed-during-collection flag.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using MelnoZa.Common.Exceptions;
using MelnoZa.Common.Properties;
using Velbebex;
using Velbebex.Common;
using Velbebex.Common.Dal.DeviceProbes;
using Velbebex.Devices;
using NorleFen.DalDefinitions.Probes;
using NorleFen.Resources;
using BrivaVik.Signals;
using MessageBox = Velbebex.Common.Controls.Skinned.MessageBox;

namespace MelnoZa.Common
{
    /// <summary>
    /// Any tool developed using MelnoZa Framework must implement IMelnoZaPlugin using this MelnoZaPlugin class. 
    /// </summary>
    public class MelnoZaPlugin : UserControl, IMelnoZaPlugin
    {
        /// <summary>
        /// One instance is shared by all plugins. Nothing is added to its format list here, so its
        /// ExportSupported is false and its filter string is empty.
        /// </summary>
        private static readonly FileExportSupport NoFileExportSupport = new FileExportSupport();

        /// <summary>
        /// Holds the last non-empty status set, with one slot per channel A to D. It starts all
        /// null, so the first call that reports any probe also triggers StopCollecting. CopyTo
        /// needs the incoming array to hold at most four entries.
        /// </summary>
        private readonly IDeviceProbeStatus[] _previousChannelProbeStatuses = new IDeviceProbeStatus[4];
        private readonly IMelnoZaPluginDescriptor _melnoZaPluginDescriptor;
        private ToolStripMenuItem _menu;
        private AllowedIntelligentProbes _allowedIntelligentProbes;
        private bool _intelligentProbeStatusChangedDuringDataCollection;

        /// <summary>
        /// Leaves the descriptor null, so Descriptor returns null unless it is overridden.
        /// </summary>
        public MelnoZaPlugin()
        {
        }

        protected MelnoZaPlugin(IMelnoZaPluginDescriptor descriptor)
        {
            _melnoZaPluginDescriptor = descriptor;
        }

        public event MessageDelegate Message;

        public virtual IMelnoZaPluginDescriptor Descriptor{
            get {return _melnoZaPluginDescriptor; }
        }

        /// <summary>
        /// Throws unless a derived class supplies the control, even though this class is itself a
        /// control.
        /// </summary>
        public virtual Control Control
        {
            get
            {
                throw new NotSupportedException();
            }
        }

        public virtual ToolStripMenuItem Menu
        {
            get
            {
                return _menu;
            }
            // Only derived classes can assign the menu; until they do, Menu returns null.
            protected set { _menu = value; }
        }

        public virtual ToolStripMenuItem[] HelpItems
        {
            get
            {
                return null;
            }
        }

        public virtual bool ConverterSupported
        {
            get
            {
                return false;
            }
        }

        //To be overridden in the derived class
        public virtual IConverter Converter
        {
            // The base setter discards the value, so a plugin that needs the converter must
            // override this.
            set
            { }
        }

        public virtual bool SignalSupported
        {
            get
            {
                return false;
            }
        }

        //To be overridden in the derived class
        public virtual Signal Signal
        {
            get
            {
                return null;
            }

            set
            { }
        }

        //To be overridden in the derived class
        public virtual bool ImportSupported
        {
            get
            {
                return false;
            }
        }

        public virtual bool SignalExportSupported
        {
            get
            {
                return false;
            }
        }

        public virtual bool LoadSaveSupported
        {
            get
            {
                return false;
            }
        }

        public virtual bool PrintingSupported
        {
            get
            {
                return false;
            }
        }

        //To be overridden in the derived class
        public virtual bool HasData
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Should be overridden in derived class.
        /// </summary>
        public virtual bool AtfxConversionSupported{ get {return false;}}

        public virtual MelnoZaPrintDocument PrintDocument
        {
            get
            {
                return null;
            }
        }

        public virtual bool CopyToClipboardSupported
        {
            get
            {
                return false;
            }
        }

        public virtual FileExportSupport FileExportSupport
        {
            get
            {
                // Returns the shared empty support object rather than null, so callers can test
                // ExportSupported without a null check.
                return NoFileExportSupport;
            }
        }

        public virtual bool HasCopyData
        {
            get
            {
                return false;
            }
        }

        public virtual bool IsDataFromFile
        {
            get
            {
                return false;
            }
        }
        
        /// <summary>
        /// If your plugin DOESN'T support intelligent probes, always leave this property null.
        /// </summary>
        protected AllowedIntelligentProbes AllowedIntelligentProbes { get => _allowedIntelligentProbes; set => _allowedIntelligentProbes = value; }

        /// <summary>
        /// True if the probe status was changed during data capture, otherwise false.
        /// </summary>
        protected bool IntelligentProbeStatusChangedDuringDataCollection { get => _intelligentProbeStatusChangedDuringDataCollection; set => _intelligentProbeStatusChangedDuringDataCollection = value; }

        public virtual bool InitMethod()
        {
            return true;
        }

        public virtual void Abort()
        {
        }

        /// <summary>
        /// Throws, like ExportSignal, LoadFromBinaryReader, SaveToBinaryWriter and CopyToClipboard.
        /// A derived plugin that raises the matching Supported flag has to override it too.
        /// </summary>
        public virtual void Import(Signal[] signals)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// By default we choose not to import the data. Logic to detect whether file can be imported, and to import if it can be, should be implemented in the derived class.
        /// </summary>
        public virtual RawFileSupport ImportRawFileData(string filename)
        {
            return RawFileSupport.FileNotSupported;
        }

        public virtual Signal[] ExportSignal()
        {
            throw new NotSupportedException();
        }

        public virtual void LoadFromBinaryReader(BinaryReader br, Version fileVersion, AppendedFileDataReader appendedFileDataReader, string filename, LoadingProgressWindowsRequirements loadingProgressWindowsRequirements)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Allows us to prevent command line processing from occuring exclusively if it is not possible based on how the file was loaded. Overriding functions
        /// may show message boxes or throw exceptions.
        /// </summary>
        /// <param name="appendedFileDataReader"></param>
        public virtual void LoadingComplete(CommandLineParser commandLineParser, AppendedFileDataReader appendedFileDataReader)
        {
            // A null parser, or a run that requests no ATFX conversion, passes. A request this
            // plugin cannot honour throws ErrorMessageException with the command line exit code
            // and the same resource text for all three messages.
            if (commandLineParser != null && commandLineParser.AtfxConversionRequested)
            {
                if (!AtfxConversionSupported)
                {
                    string errorText = Resources.ErrorMessage_ATFX_conversion_not_supported_for_source_file;

                    throw new ErrorMessageException(errorText, ErrorMessageHandling.CommandLineExitCode.AtfxConversionNotSupportedForSourceFile, errorText, errorText);
                }   
            }
        }

        public virtual SavePdDataFileResult SaveToBinaryWriter(BinaryWriter binaryWriter, System.Collections.Generic.Dictionary<string, byte[]> filesToEmbed)
        {
            throw new NotSupportedException();
        }

        public virtual void CopyToClipboard()
        {
            throw new NotSupportedException();
        }

        public virtual void PostSetupFinalize()
        {
            // The base does no setup work and only traces that fact.
            Tracer.WriteLine(TraceLevel.Info, "Post Setup Skipped", true);
        }

        public virtual string GetIntelligentProbeErrorMessage(
            IDeviceProbeStatus[] channelProbeStatuses,
            string descriptorTitle,
            IConverter converter
            )
        {
            string errorString = string.Empty;

            // Null input, or a set with no probe on any channel, returns an empty string before
            // the stored statuses are touched. Because of this, the comparison below always runs
            // against the last non-empty set.
            if (channelProbeStatuses == null)
            {
                return errorString;
            }

            if (channelProbeStatuses.All(status => status == null))
            {
                return errorString;
            }

            if (_previousChannelProbeStatuses != null)
            {
                // StopCollecting runs in two cases. The first is when nothing has been stored yet.
                // The second is when a stored channel with an allowed-probe list
                // (IsAllowedProbeNull false) now reports a status that is not equal by
                // object.Equals. With AllowedIntelligentProbes null the ?. yields null, not false,
                // so only the first case can stop collection.
                if (_previousChannelProbeStatuses.All(status => status == null)
                    || _previousChannelProbeStatuses.Any(previous => previous != null
                        && AllowedIntelligentProbes?.IsAllowedProbeNull(previous.Channel) == false
                        && !object.Equals(channelProbeStatuses[previous.Channel], previous)))
                {
                    StopCollecting();
                }
            }

            // The set is stored before the checks below, so the next call compares against it even
            // when this call returns an error.
            channelProbeStatuses.CopyTo(_previousChannelProbeStatuses, 0);

            if (AllowedIntelligentProbes == null)
            {
                // Without an allowed list, any connected probe is an error. The generic text names
                // the descriptor title and asks for all probes to be disconnected, and the method
                // returns before the state change warning can be shown.
                if (channelProbeStatuses.Any(status => status != null && status.IsConnected))
                {
                    string genericErrorString = string.Format(Resources.IntelligentProbeGenericError, descriptorTitle);
                    string pleaseDisconnectString = Resources.PleaseDisconnectAllSmartProbes;
                    return genericErrorString + Environment.NewLine + pleaseDisconnectString;
                }
            }

            IAppResourceProvider resources = SimpleIoC.Current.Resolve<IAppResourceProvider>();

            // Channel index 0 to 3 maps to the letters A to D used in the channel messages below.
            char[] channelLetters = new[] { 'A', 'B', 'C', 'D' };

            if (AllowedIntelligentProbes != null)
            {
                // Only connected probes are checked; disconnected or null slots add nothing.
                foreach (var probeStatus in channelProbeStatuses.Where(status => status != null && status.IsConnected))
                {
                    if (!AllowedIntelligentProbes.IsAllowedProbe(probeStatus.Channel, probeStatus.ProbeName))
                    {
                        // The heading is added once, before the first disallowed channel. Each
                        // such channel then adds the channel resource text, its letter (B for
                        // index 1) and its allowed probe list on its own line.
                        if (String.IsNullOrWhiteSpace(errorString))
                        {
                            errorString += AppResources.GetString("InvalidProbesConnected", true, false);
                        }

                        string allowedProbes = AllowedIntelligentProbes.GetAllowedProbeListAsDisplayString(probeStatus.Channel, resources);

                        errorString += AppResources.GetString("Channel_String", true, false) + " " + channelLetters[probeStatus.Channel] + " - " + allowedProbes + Environment.NewLine;
                    }
                    else
                    {
                        CalibrationProcessResult result;
                        // Calibration repeats until the result is neither OscilloscopeCorrupt nor
                        // ProbeCorrupt. Each failing pass shows a modal error naming the channel
                        // letter, and pressing OK retries, with no limit on attempts. This is the
                        // only use of converter, and it happens only for allowed, connected
                        // probes.
                        do
                        {
                            result = converter.CalibrateChannel(probeStatus.Channel);

                            if (result == CalibrationProcessResult.OscilloscopeCorrupt || result == CalibrationProcessResult.ProbeCorrupt)
                            {
                                MessageBox.Show(
                                    this,
                                    string.Format(resources.GetString(ResourceBundles.Product, "IntelligentProbeCalibrationError"), channelLetters[probeStatus.Channel]),
                                    resources.GetString(ResourceBundles.Product,
                                    "Probe"),
                                    MessageBoxButtons.OK,
                                    MessageBoxIcon.Error);
                            }
                        }
                        while ((result == CalibrationProcessResult.OscilloscopeCorrupt || result == CalibrationProcessResult.ProbeCorrupt));
                    }
                }
            }

            // Runs for both clean and error results; the helper itself decides whether to warn.
            ShowIntelligentProbeStateChangeIfRequired(errorString, descriptorTitle);

            return errorString;
        }

        public virtual bool HandleKeyUp(KeyEventArgs e)
        {
            // Handles no keys itself and reports whatever Handled value the event already carries.
            return e.Handled;
        }

        public virtual void NewPreferencesAppliedByPreferencesForm()
        {
        }

        /// <summary>
        /// Tell user that the probe was connected/disconnected 'in flight' indicating that the validity of the recorded data set may be compromised
        /// </summary>
        /// <param name="resultString"></param>
        protected void ShowIntelligentProbeStateChangeIfRequired(string resultString, string descriptorTitle)
        {
            // The warning shows only when the flag is set and no probe error is pending. The flag
            // is cleared only then, so after an error result the warning waits for the next clean
            // check.
            if (IntelligentProbeStatusChangedDuringDataCollection)
            {
                if (string.IsNullOrWhiteSpace(resultString))
                {
                    IntelligentProbeStatusChangedDuringDataCollection = false;

                    MessageBox.Show(
                        this,
                        AppResources.GetString("ProbeDisconnectedReconnected", true, false),
                        descriptorTitle,
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Warning);
                }
            }
        }

        /// <summary>
        /// Hook called from GetIntelligentProbeErrorMessage when probe statuses change; the base
        /// does nothing.
        /// </summary>
        protected virtual void StopCollecting()
        {
        }

        protected virtual void OnOptionsChange(EventArgs args)
        {
        }

        /// <summary>
        /// A handler that throws stops the remaining handlers from running, and the exception is
        /// discarded so the caller carries on.
        /// </summary>
        protected virtual void OnMessage(object sender, MessageEventArgs args)
        {
            try
            {
                Message?.Invoke(sender, args);
            }
            catch (Exception)
            {
            }
        }
    }
}
