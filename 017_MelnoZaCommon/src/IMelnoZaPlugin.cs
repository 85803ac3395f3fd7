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
    /// </summary>
    public interface IMelnoZaPlugin
    {
        /// <summary>
        /// Returns whether initialization succeeded; the base always returns true.
        /// </summary>
        bool InitMethod();
        event MessageDelegate Message;
        void Abort();
        void Import(Signal[] l);
        RawFileSupport ImportRawFileData(string filename);
        Signal[] ExportSignal();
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
        /// </summary>
        IConverter Converter {set; }
        bool SignalSupported { get; }
        Signal Signal { get; set; }
        bool ImportSupported { get; }
        bool SignalExportSupported { get; }
        bool LoadSaveSupported { get; }
        bool PrintingSupported { get; }
        bool HasData { get; }
        MelnoZaPrintDocument PrintDocument { get; }
        bool CopyToClipboardSupported { get; }
        /// <summary>
        /// Never null in the base; check ExportSupported instead.
        /// </summary>
        FileExportSupport FileExportSupport { get; }
        bool HasCopyData { get;}

        bool IsDataFromFile { get; }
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
