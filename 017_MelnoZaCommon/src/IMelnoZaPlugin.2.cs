using MelnoZa.Common.ErrorMessageHandling;
using MelnoZa.Common.Interfaces;
using MelnoZa.Common.Saving;
using Velbebex.Common.Controls;
using Velbebex.Common.Dal.DeviceProbes;
using Velbebex.Devices;
using BrivaVik.Signals;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

namespace MelnoZa.Common
{
	/// <summary>
	/// The contract every plugin fulfils. The Supported flags tell the host which of the members
	/// below it may call.
	/// </summary>
	public interface IMelnoZaPlugin
	{
		event MessageDelegate Message;

		IMelnoZaPluginDescriptor Descriptor { get; }

		Control Control { get; }

		ToolStripMenuItem Menu { get; }

		ToolStripMenuItem[] HelpItems { get; }

		bool ConverterSupported { get; }

		/// <summary>
		/// Write-only: the plugin receives its converter but never hands it back through this
		/// property.
		/// </summary>
		IConverter Converter { set; }

		bool SignalSupported { get; }

		Signal Signal { get; set; }

		bool LoadSaveSupported { get; }

		bool ImportSupported { get; }

		bool SignalExportSupported { get; }

		bool PrintingSupported { get; }

		bool HasData { get; }

		bool AtfxConversionSupported { get; }

		// this points to the print and print preview functions, so it is
		// a bit misleading, as we are also supporting clipboard copying
		MelnoZaPrintDocument PrintDocument { get; }

		bool CopyToClipboardSupported { get; }

		FileExportSupport FileExportSupport { get; }

		bool HasCopyData { get; }

		void Abort();

		/// <summary>
		/// Only meaningful when ImportSupported is true.
		/// </summary>
		void Import(Signal[] l);

		RawFileSupport ImportRawFileData(string filename);

		Signal[] ExportSignal();

		/// <summary>
		/// Read exactly what SaveToBinaryWriter wrote, in the same order. fileVersion lets one
		/// reader handle older layouts.
		/// </summary>
		void LoadFromBinaryReader(BinaryReader br, Version fileVersion, AppendedFileDataReader appendedFileDataReader, string filename, LoadingProgressWindowsRequirements loadingProgressWindowsRequirements);

		void LoadingComplete(CommandLineParser commandLineParser, AppendedFileDataReader appendedFileDataReader);

		/// <summary>
		/// A Cancelled result means nothing was saved.
		/// </summary>
		SavePdDataFileResult SaveToBinaryWriter(BinaryWriter binaryWriter, Dictionary<string, byte[]> filesToEmbed);

		void CopyToClipboard();

		void PostSetupFinalize();

		bool HandleKeyUp(KeyEventArgs e);

		void NewPreferencesAppliedByPreferencesForm();

		string GetIntelligentProbeErrorMessage(IDeviceProbeStatus[] getChannelProbeStatuses, string descriptorTitle, IConverter converter);
	}
}
