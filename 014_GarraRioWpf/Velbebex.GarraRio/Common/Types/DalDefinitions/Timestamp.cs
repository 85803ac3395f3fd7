using System;
using System.Globalization;

namespace Velbebex.Common.Types.DalDefinitions
{
    /// <summary>
    /// When a capture was taken; <see cref="Valid"/> is false when the device gave no time.
    /// </summary>
    public readonly struct Timestamp
    {
        public Timestamp(DateTime time)
        {
            Time = time;
            Valid = true;
        }

        public DateTime Time { get; }

        public bool Valid { get; }
    }
}

namespace Velbebex.Common.ExtensionMethods
{
    using Velbebex.Common.Types.DalDefinitions;

    /// <summary>
    /// Capture times as the views show them.
    /// </summary>
    public static class TimestampExtensions
    {
        /// <summary>
        /// The time of day with milliseconds, e.g. "14:03:27.125".
        /// </summary>
        public static string ConvertToString(this Timestamp timestamp) => timestamp.Time.ToString("HH:mm:ss.fff", CultureInfo.CurrentCulture);
    }
}
