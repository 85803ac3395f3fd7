using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Velbebex.Common.Dal.DeviceProbes;
using Velbebex.Devices;
using BrivaVik.Signals;

namespace MelnoZa.Common
{
    /// <summary>
    /// Any tool developed using MelnoZa Framework must implement MelnoZaPlugin class, which in turn implements the IMelnoZaPlugin interface.
    /// The contract every plugin fulfils. The Supported flags tell the host which of the members
    /// below it may call.
    /// </summary>
    public interface IMelnoZaPlugin
    {
        /// <summary>
        /// Returns whether initialization succeeded; the base always returns true.
        /// </summary>
        bool InitMethod();
        event MessageDelegate Message;
        void Abort();
        /// <summary>
        /// Only meaningful when ImportSupported is true.
        /// </summary>
        void Import(Signal[] signals);
        RawFileSupport ImportRawFileData(string filename);
        Signal[] ExportSignal();
        /// <summary>
        /// Read exactly what SaveToBinaryWriter wrote, in the same order. fileVersion lets one
        /// reader handle older layouts.
        /// </summary>
        void LoadFromBinaryReader(BinaryReader br, Version fileVersion, AppendedFileDataReader appendedFileDataReader, string filename, LoadingProgressWindowsRequirements loadingProgressWindowsRequirements);
        void LoadingComplete(CommandLineParser commandLineParser, AppendedFileDataReader appendedFileDataReader);
        IMelnoZaPluginDescriptor Descriptor{ get; }
        /// <summary>
        /// Callers should expect a NotSupportedException from the base class unless the plugin
        /// overrides this.
        /// </summary>
        Control Control { get; }
        ToolStripMenuItem Menu { get;}
        ToolStripMenuItem[] HelpItems { get; }
        bool ConverterSupported { get; }
        bool AtfxConversionSupported { get; }
        /// <summary>
        /// Write-only; a plugin receives the converter and only uses it when ConverterSupported is
        /// true.
        /// Write-only: the plugin receives its converter but never hands it back through this
        /// property.
        /// </summary>
        IConverter Converter {set; }
        bool SignalSupported { get; }
        Signal Signal { get; set; }
        bool ImportSupported { get; }
        bool SignalExportSupported { get; }
        bool LoadSaveSupported { get; }
        bool PrintingSupported { get; }
        bool HasData { get; }
        // this points to the print and print preview functions, so it is
        // a bit misleading, as we are also supporting clipboard copying
        MelnoZaPrintDocument PrintDocument { get; }
        bool CopyToClipboardSupported { get; }
        /// <summary>
        /// Never null in the base; check ExportSupported instead.
        /// </summary>
        FileExportSupport FileExportSupport { get; }
        bool HasCopyData { get;}

        bool IsDataFromFile { get; }
        /// <summary>
        /// A Cancelled result means nothing was saved.
        /// </summary>
        SavePdDataFileResult SaveToBinaryWriter(BinaryWriter binaryWriter, System.Collections.Generic.Dictionary<string, byte[]> filesToEmbed);
        void CopyToClipboard();
        void PostSetupFinalize();
        /// <summary>
        /// Returns an empty string when there is no problem; otherwise returns the text to show. It
        /// may stop collection, calibrate probes or show dialogs as a side effect.
        /// </summary>
        string GetIntelligentProbeErrorMessage(IDeviceProbeStatus[] channelProbeStatuses, string descriptorTitle, IConverter converter);
        bool HandleKeyUp(KeyEventArgs e);
        void NewPreferencesAppliedByPreferencesForm();
    }
}
