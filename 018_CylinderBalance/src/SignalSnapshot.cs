/*
 * Formats a snapshot for display and reads and writes it as binary. WriteTo and ReadFrom share one
 * field order: speed, location X and Y, the sample count and samples, the waveform, the channel,
 * and the magnitude.
 */
using System.IO;
using CylinderBalance.Properties;

public partial struct SignalSnapshot
{
	public override string ToString()
	{
		return string.Format(Resources.SnapshotFormat, NumberFormatter.Default.ToString((double)speed, "0"), location, NumberFormatter.Default.ToString((double)magnitude, "0"));
	}
	internal void WriteTo(BinaryWriter writer)
	{
		writer.Write(speed);
		writer.Write(location.X);
		writer.Write(location.Y);
		// The count is written before the samples so ReadFrom can size its array; an empty array
		// writes only 0.
		writer.Write(samples.Length);
		double sample;
		double[] values = samples;
		foreach (double value in values)
		{
			sample = (double)value;
			writer.Write(sample);
		}
		((ISignalData)waveform).Save(writer);
		writer.Write(channel);
		writer.Write(this.magnitude);
	}
	/// <summary>
	/// Starts from default and fills each field in the order WriteTo writes it, so a count of 0
	/// gives an empty sample array.
	/// </summary>
	internal static SignalSnapshot ReadFrom(BinaryReader reader)
	{
		SignalSnapshot snapshot;
		snapshot = default(SignalSnapshot);
		snapshot.speed = reader.ReadSingle();
		float x = reader.ReadSingle();
		float y = reader.ReadSingle();
		snapshot.location = new Position(x, y);
		int num = reader.ReadInt32();
		snapshot.samples = new double[num];
		for (int i = 0; i < num; i++)
		{
			snapshot.samples[i] = reader.ReadDouble();
		}
		snapshot.waveform = new WaveformData();
		snapshot.waveform.Load(reader);
		snapshot.channel = reader.ReadInt32();
		snapshot.magnitude = reader.ReadSingle();
		return snapshot;
	}
}
