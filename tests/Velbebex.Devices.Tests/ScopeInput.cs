using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace Velbebex.Devices.Tests
{
    /// <summary>
    /// Writes the input file the ps4000a stand-in plays back and points it at the file
    /// (VELBEBEX_SCOPE_INPUT): a header with the sample interval, then one column per channel.
    /// </summary>
    internal sealed class ScopeInput : IDisposable
    {
        public ScopeInput(double interval, double[][] columns)
        {
            Interval = interval;
            Columns = columns;
            Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), $"scope-input-{Guid.NewGuid():N}.txt");

            var text = new StringBuilder();
            text.AppendLine("# test input");
            text.AppendLine("interval " + interval.ToString("R", CultureInfo.InvariantCulture));
            for (int i = 0; i < columns[0].Length; i++)
                text.AppendLine(string.Join(" ", columns.Select(c => c[i].ToString("R", CultureInfo.InvariantCulture))));
            File.WriteAllText(Path, text.ToString());
            Environment.SetEnvironmentVariable("VELBEBEX_SCOPE_INPUT", Path);
        }

        public string Path { get; }

        public double Interval { get; }

        public double[][] Columns { get; }

        /// <summary>
        /// The input of a channel at sample index i, looping.
        /// </summary>
        public double At(int channel, long i)
        {
            var column = Columns[channel];
            return column[(int)(((i % column.Length) + column.Length) % column.Length)];
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("VELBEBEX_SCOPE_INPUT", null);
            File.Delete(Path);
        }
    }
}
