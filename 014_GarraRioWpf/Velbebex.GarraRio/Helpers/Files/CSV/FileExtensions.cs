using System;
using System.Collections.Generic;
using System.Linq;

namespace Velbebex.Helpers.Files.CSV
{
    /// <summary>
    /// Joins each <see cref="GarraRioFileType"/> to its file extension (with the leading dot, as ".csv").
    /// </summary>
    public static class FileExtensions
    {
        private static readonly Dictionary<GarraRioFileType, string> Extensions = new Dictionary<GarraRioFileType, string>
        {
            { GarraRioFileType.Pssx, ".pssx" },
            { GarraRioFileType.Pssettings, ".pssettings" },
            { GarraRioFileType.Csv, ".csv" }
        };

        /// <summary>
        /// The extension of the type; empty for <see cref="GarraRioFileType.NoType"/>.
        /// </summary>
        public static string GetFileExtension(GarraRioFileType type)
        {
            return Extensions.TryGetValue(type, out var extension) ? extension : string.Empty;
        }

        /// <summary>
        /// The type whose extension this is, in any case; <see cref="GarraRioFileType.NoType"/> for any other
        /// text (an extension without its dot too).
        /// </summary>
        public static GarraRioFileType GetFileType(string extension)
        {
            return Extensions.FirstOrDefault(pair => string.Equals(pair.Value, extension, StringComparison.OrdinalIgnoreCase)).Key;
        }

        /// <summary>
        /// Whether the batch conversion (/csit) can write captures as this type: the export types.
        /// </summary>
        public static bool IsValidBatchConversionType(GarraRioFileType type)
        {
            return type == GarraRioFileType.Csv;
        }
    }
}
