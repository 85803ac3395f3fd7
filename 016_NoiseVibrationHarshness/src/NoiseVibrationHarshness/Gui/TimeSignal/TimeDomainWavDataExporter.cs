/*
 * Exports one channel's part of the selection as 16-bit audio. It converts the channel's samples
 * to floating point and resamples them from the signal's own rate to the history's sample rate. It
 * then normalises and converts them to 16-bit before writing them through an audio manager
 * resolved from SimpleIoC.
 */
namespace NoiseVibrationHarshness.Gui.TimeSignal
{
	using System.IO;
	using System.Linq;
	using FrequencyTrackerBasic;
	using MelnoZa.Common.Interfaces;
	using Velbebex;
	using BrivaVik.Signals;
	using VibrationSettings;

	public class TimeDomainWavDataExporter : TimeDomainDataExporterBase
	{
		private readonly char _channel;

		public TimeDomainWavDataExporter(IInterfaceManager interfaceManager, IVibrationSettings vibrationSettings, char channel) :
			base(interfaceManager, vibrationSettings)
		{
			_channel = channel;
		}

		public override string FileExtension => "wav";

		public override void CreateFile(string filename)
		{
			var selection = InterfaceManager.CurrentSelection;
			var signalHistory = InterfaceManager.SignalHistory;
			var signals = signalHistory
				.SubSignalSectionAtTime(selection.Time, selection.Duration, false,
				out _, out _)
				.Select(k => k == null ? null : new SignalS(k))
				.ToArray();
			var channelIndex = VibrationSettings.ChannelConfig.GetChannelIndex(_channel);
			var wavSignal = signals[channelIndex];
			var scaleX = wavSignal.ScaleX;
			// ScaleX is the seconds per sample, so a ScaleX of 0.0001 gives 10000 samples per
			// second.
			var samplesPerSecond = 1 / scaleX;
			var sampleRate = signalHistory.SampleRate;
			var bytesPerSecond = sampleRate;
			var audioData = AudioTools.ConvertFloatingPointSamplesTo16BitSamples(
				AudioTools.NormalizeFloatingPointAudio(
					AudioTools.PerformBasicAudioResampling(AudioTools.ToFloatingPointSamplesArray(wavSignal),
						samplesPerSecond, bytesPerSecond)));
			var naudio = SimpleIoC.Current.Resolve<INAudioManager>().CreateInstance;
			naudio.SaveAudioToWav(File.OpenWrite(filename), audioData, audioData.Length, sampleRate);
		}
		public override void Dispose()
		{
			base.Dispose();
		}
	}
}
