/*
 * Writes the selected time window of every vibration channel to a quoted, delimited text file. A
 * header row comes first, then one row per sample of the first vibration channel's signal between
 * the selection start and start plus duration, clamped to that signal. Each row holds the time,
 * each channel's value converted from voltage to sensor units, and then rpm, road speed and gear
 * as integers. The header and the rows both walk GetVibrationChannels in the same order, which
 * keeps the columns aligned.
 */
namespace NoiseVibrationHarshness.Gui.TimeSignal
{
	using System.Collections.Generic;
	using System.Collections.Immutable;
	using System.IO;
	using System.Linq;
	using System.Text;
	using System.Windows.Forms;
	using FrequencyTrackerBasic;
	using Velbebex.Automotive;
	using Velbebex.Automotive.DSP;
	using Properties;
	using SignalHistory;
	using BrivaVik;
	using BrivaVik.Signals;
	using BrivaVik.Units;
	using Units = Velbebex.Automotive.AutomotiveUnits;
	using VibrationSettings;
	using VibrationSettings.HardwareConfiguration;

	/// <summary>
	/// Both the header and the sample rows are written to the same writer in a single pass.
	/// </summary>
	public class TimeDomainCsvDataExporter : TimeDomainDataExporterBase
	{
		public TimeDomainCsvDataExporter(IInterfaceManager interfaceManager, IVibrationSettings vibrationSettings) :
			base(interfaceManager, vibrationSettings)
		{
		}

		public override string FileExtension => "csv";

		/// <summary>
		/// The file is overwritten rather than appended to and written as UTF-8. The writer is
		/// disposed when the method returns, which also closes the file.
		/// </summary>
		public override void CreateFile(string filename)
		{
			using var streamWriter = new StreamWriter(filename, false, Encoding.UTF8);
			CreateCsvFile(streamWriter);
		}

		public void CreateCsvFile(StreamWriter streamWriter)
		{
			var headers = BuildHeadersFromCurrentVibrationChannels();
			AppendCsvTableContents(streamWriter, headers);
		}

		public override void Dispose()
		{
			base.Dispose();
		}

		/// <summary>
		/// Needs at least one vibration channel, because the time axis and the sample range are
		/// taken from the first one.
		/// </summary>
		private void AppendCsvTableContents(StreamWriter streamWriter, string[] headers)
		{
			var csvLine = new StringBuilder();
			// Fields are joined with the culture's list separator, and each field is quoted, so a
			// separator character inside a formatted number cannot split it.
			var separator = Application.CurrentCulture.TextInfo.ListSeparator;
			ConstructCsvLine(csvLine, headers, separator);
			streamWriter.WriteLine(csvLine.ToString());
			var args = InterfaceManager.CurrentSelection;
			var channelNumbers = VibrationSettings.ChannelConfig.ConfigurationBehaviour.GetVibrationChannels(new NoValidation());
			var channelIndexs = channelNumbers.Select(ChannelNumberToIndex).ToArray();
			var startTime = args.Time;
			var endTime = startTime + args.Duration;
			// The other channels are read at the same sample index as this one, so they are
			// expected to share its sample grid.
			var signal = InterfaceManager.SignalHistory.Signal[channelIndexs[0]];
			var indexes = GetSignalStartAndEndIndexes(signal, startTime, endTime);
			// The index range is inclusive at both ends: for example, a start of 100 and an end of
			// 149 give 50 rows.
			var numberOfSamples = indexes.EndIndex - indexes.StartIndex + 1;
			for (var i = 0; i < numberOfSamples; i++)
			{
				csvLine.Clear();
				var index = i + indexes.StartIndex;
				// Passing an int index to ConvertX returns a time, while passing a time returns an
				// index, as in the base class helper.
				var signalTime = signal.ConvertX(index);
				
				// Time
				csvLine.Append($"\"{signalTime}\"");

				// time domain values
				for (var j = 0; j < channelNumbers.Count; j++)
				{
					var signalS = (SignalS)InterfaceManager.SignalHistory.Signal[channelIndexs[j]];
					var channelNumber = channelNumbers[j];
					var interfaceIndex = VibrationSettings.ChannelConfig.ConfigurationBehaviour.GetInterfaceIndex(channelNumber);
					var nvhBoxConfig = VibrationSettings.NvhHardwareConfiguration.NvhBoxConfigurations[interfaceIndex];
					// The raw sample times ScaleY gives a voltage. It is then converted using the
					// box's microphone flag and calibration value.
					var voltageAtSample = signalS.Data[index] * signalS.ScaleY;
					var unitsConversion = VibrationSettings.GetConversionUnits(channelIndexs[j], true);
					var timeDomainValue = UnitsConverter.ConvertVoltageToTimeDomainSensorValue(nvhBoxConfig.Sensor.IsMicrophone,
						unitsConversion, voltageAtSample, nvhBoxConfig.CalibrationValue);
					csvLine.Append(separator + $"\"{timeDomainValue}\"");
				}

				var rpm = 0.0;
				var rpmSignal = InterfaceManager.SignalHistory.RpmSignal;
				// Rpm stays 0 when there is no rpm data or when this row's time lies outside the
				// rpm signal's range.
				if (rpmSignal.DataLength != 0 && rpmSignal.RangeX.Includes(signalTime))
				{
					var rpmSample = rpmSignal.ConvertX(signalTime);
					rpm = rpmSignal.Data[rpmSample].Y;
				}

				// The value is truncated toward zero, so 1234.9 rpm is written as "1234".
				csvLine.Append(separator + $"\"{(int)rpm}\"");

				var roadSpeed = 0.0;
				var roadSpeedSignal = InterfaceManager.SignalHistory.RoadSpeedSignal;
				if (roadSpeedSignal.DataLength != 0 && roadSpeedSignal.RangeX.Includes(signalTime))
				{
					var speedSample = roadSpeedSignal.ConvertX(signalTime);
					roadSpeed = roadSpeedSignal.Data[speedSample].Y;
				}

				csvLine.Append(separator + $"\"{(int)roadSpeed}\"");

				var gear = 0.0;
				var gearSignal = InterfaceManager.SignalHistory.GearSignal;
				// Unlike rpm and road speed, gear holds its last value after the gear signal ends.
				// Before the signal starts it stays 0.
				if (gearSignal.DataLength != 0)
				{
					if (gearSignal.RangeX.Includes(signalTime))
					{
						var gearSample = gearSignal.ConvertX(signalTime);
						gear = gearSignal.Data[gearSample].Y;
					}
					else
					{
						// if the current index is > high range then use the last gear value
						if (gearSignal.RangeX.High < signalTime)
						{
							gear = gearSignal.Data[gearSignal.DataLength - 1].Y;
						}
					}
				}

				csvLine.Append(separator + $"\"{(int)gear}\"");
				
				streamWriter.WriteLine(csvLine.ToString());
				// Flushing after each row writes every completed row to the file straight away.
				streamWriter.Flush();
			}
		}

		private int ChannelNumberToIndex(int channelNumber)
		{
			// Takes the first character of the number's decimal text, so channel 3 is looked up as
			// '3'.
			return VibrationSettings.ChannelConfig.GetChannelIndex(channelNumber.ToString()[0]);
		}

		/// <summary>
		/// Quotes each header and puts a separator between them, with no trailing separator.
		/// </summary>
		private static void ConstructCsvLine(StringBuilder sbHeaders, string[] headers, string separator)
		{
			for (var i = 0; i < headers.Length; i++)
			{
				sbHeaders.Append("\"" + headers[i] + "\"");
				if (i != headers.Length - 1)
				{
					sbHeaders.Append(separator);
				}
			}
		}

		/// <summary>
		/// The order here must match the row order used in AppendCsvTableContents: time, the
		/// vibration channels, rpm, road speed, then gear.
		/// </summary>
		private string[] BuildHeadersFromCurrentVibrationChannels()
		{
			var headersHeaders = new List<string>();
			var channelNumbers = VibrationSettings.ChannelConfig.ConfigurationBehaviour.GetVibrationChannels(new NoValidation());
			var timeUnit = StaticUnits.Time;
			var xHeader = $"{timeUnit.Quantity} ({timeUnit.Symbol})";
			headersHeaders.Add(xHeader);
			for (var i = 0; i < channelNumbers.Count; i++)
			{
				var index = VibrationSettings.ChannelConfig.GetChannelIndex(channelNumbers[i].ToString()[0]);
				var unitBase = VibrationSettings.GetConversionUnits(index, true);
				var singleResultsName = VibrationSettings.ChannelConfig.ConfigurationBehaviour.GetSingleResultsName(index, false);
				var text = $"{singleResultsName} ({unitBase.Symbol})";
				headersHeaders.Add(text);
			}
			var rpmHeader =
				$"{InterfaceManager.SignalHistory.RpmSignal.UnitY.Symbol}";
			headersHeaders.Add(rpmHeader);
			var roadSpeedHeader = $"{Properties.Resources.RoadSpeedLabel} ({InterfaceManager.SignalHistory.RoadSpeedSignal.UnitY.Symbol})";
			headersHeaders.Add(roadSpeedHeader);
			var gearHeader = $"{Units.UnitGear.DisplayUnit}";
			headersHeaders.Add(gearHeader);

			return headersHeaders.ToArray();
		}
	}
}
