using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace Velbebex.Helpers.Files.CSV
{
    /// <summary>
    /// Writes columns of numbers as comma-separated values: a heading row, then one row a sample.
    /// </summary>
    internal static class CsvWriter
    {
        internal static void WriteTable(TextWriter writer, IReadOnlyList<string> headings, IReadOnlyList<double[]> columns)
        {
            writer.WriteLine(string.Join(",", headings));
            var rows = columns.Count == 0 ? 0 : columns.Max(column => column.Length);
            for (var row = 0; row < rows; row++)
                writer.WriteLine(string.Join(",", columns.Select(column => row < column.Length ? column[row].ToString("R", CultureInfo.InvariantCulture) : string.Empty)));
        }
    }
}
