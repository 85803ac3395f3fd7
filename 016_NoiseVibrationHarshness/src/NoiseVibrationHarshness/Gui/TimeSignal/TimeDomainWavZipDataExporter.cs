/*
 * Packs one WAV per enabled channel into a zip archive. The channel tagged 'S' is left out. Each
 * WAV is first written by TimeDomainWavDataExporter to a temporary file in the zip's directory and
 * added under a readable name. The temporary files are deleted only after the archive has been
 * committed and closed.
 */
namespace NoiseVibrationHarshness.Gui.TimeSignal
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Linq;
	using MelnoZa.Common;
	using ICSharpCode.SharpZipLib.Zip;
	using VibrationSettings;

	public class TimeDomainWavZipDataExporter : TimeDomainDataExporterBase
	{
		private const string WavFileExtension = "wav";
		private readonly IVibrationSettings _vibrationSettings;

		public TimeDomainWavZipDataExporter(IInterfaceManager interfaceManager, IVibrationSettings vibrationSettings) :
			base(interfaceManager, vibrationSettings)
		{
			_vibrationSettings = vibrationSettings;
		}

		public override string FileExtension => "zip";

		public override void CreateFile(string zipPathAndFilename)
		{
			var directory = Path.GetDirectoryName(zipPathAndFilename);
			var zipFilename = Path.GetFileNameWithoutExtension(zipPathAndFilename);
			using var zipFile = ZipFile.Create(zipPathAndFilename);
			zipFile.BeginUpdate();
			zipFile.IsStreamOwner = true;
			var tempWavFilenames = new List<string>();
			// Only enabled channels are exported, and the channel tagged 'S' is skipped.
			foreach (var channel in CreateCurrentChannels().Where(k => k.Enabled && k.Tag != 'S'))
			{
				var channelAsString = ChannelTagToChannelAsString(channel);
				// For example, an archive named "Run.zip" and channel letter A give an entry named
				// "Run_A.wav".
				var wavFileNoExtension = zipFilename + "_" + channelAsString;
				var wavFilename = wavFileNoExtension + "." + WavFileExtension;
				// A GUID name keeps each temporary file separate from the user's files in the same
				// directory.
				var filepath = Path.Combine(directory, Guid.NewGuid().ToString());
				using (var wavDataExporter = new TimeDomainWavDataExporter(InterfaceManager, _vibrationSettings, channel.Tag))
				{
					wavDataExporter.CreateFile(filepath);
				}
				zipFile.Add(filepath, wavFilename);
				tempWavFilenames.Add(filepath);
			}
			// The archive reads the temporary files when it commits, so they are deleted only
			// after the commit and close.
			zipFile.CommitUpdate();
			zipFile.Close();
			foreach (var wavFilename in tempWavFilenames)
			{
				File.Delete(wavFilename);
			}
		}
		public override void Dispose()
		{
			base.Dispose();
		}

		private string ChannelTagToChannelAsString(Channel channel)
		{
			return _vibrationSettings.ChannelConfig.GetChannelLetter(channel.Tag).ToString();
		}

		private List<Channel> CreateCurrentChannels()
		{
			return _vibrationSettings.ChannelConfig.ConfigurationBehaviour.GetCurrentConfiguration().ToList();
		}
	}
}
