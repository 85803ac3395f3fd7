/*
 * Writes a timestamped update log next to the program, replacing any earlier file that has the
 * same name.
 */
using System;
using System.IO;

public class UpdateLogWriter : StreamWriter
{
	public UpdateLogWriter()
		: base(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, string.Format("update-{0}.log", DateTime.Now.Millisecond)), false)
	{
	}

	public void WriteLogLine(string value)
	{
		base.WriteLine(DateTime.Now.ToString("dd MMM yyyy H:mm:ss.ffffff") + ": " + value);
	}
}
