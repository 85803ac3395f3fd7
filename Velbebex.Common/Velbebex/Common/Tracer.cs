using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace Velbebex.Common
{
    /// <summary>
    /// The program's trace log: each line carries its level and goes to the XML trace file that
    /// the program opens with <see cref="OpenTracer"/>. Lines written before the file is open are
    /// kept and written first when it opens.
    /// </summary>
    public static class Tracer
    {
        // Lines kept before OpenTracer; the oldest are dropped past this count.
        private const int MaximumPendingLines = 10000;

        private static readonly object Sync = new object();
        private static readonly Queue<KeyValuePair<TraceEventCache, Tuple<TraceEventType, string, string>>> Pending =
            new Queue<KeyValuePair<TraceEventCache, Tuple<TraceEventType, string, string>>>();

        /// <summary>The listener that writes the trace file; null until the tracer is opened.</summary>
        public static TraceListener TraceListener { get; private set; }

        /// <summary>The full path of the trace file; null until the tracer is opened on a file.</summary>
        public static string TraceFileName { get; private set; }

        /// <summary>
        /// Starts writing the trace as XML to the stream, beginning with the lines written so far.
        /// </summary>
        public static void OpenTracer(Stream stream)
        {
            lock (Sync)
            {
                TraceListener?.Close();
                TraceListener = new XmlWriterTraceListener(stream);
                TraceFileName = (stream as FileStream)?.Name;
                while (Pending.Count > 0)
                {
                    var line = Pending.Dequeue();
                    Write(line.Key, line.Value.Item1, line.Value.Item2, line.Value.Item3);
                }
                TraceListener.Flush();
            }
        }

        static Tracer()
        {
            // Lines written without flush still reach the file when the program ends.
            AppDomain.CurrentDomain.ProcessExit += (sender, e) => Flush();
        }

        public static void WriteLine(TraceLevel level, string message, bool flush = false, string filter = null)
        {
            if (level == TraceLevel.Off)
                return;

            var cache = new TraceEventCache();
            // The cache fills its time and thread lazily; read them now so a line kept until the
            // file opens carries the moment and thread it was written on.
            var unused = cache.DateTime.Ticks + cache.ThreadId.Length;
            var type = ToEventType(level);
            lock (Sync)
            {
                if (TraceListener == null)
                {
                    if (Pending.Count >= MaximumPendingLines)
                        Pending.Dequeue();
                    Pending.Enqueue(new KeyValuePair<TraceEventCache, Tuple<TraceEventType, string, string>>(
                        cache, Tuple.Create(type, filter, message)));
                    return;
                }

                Write(cache, type, filter, message);
                if (flush)
                    Flush();
            }
        }

        /// <summary>
        /// Writes <paramref name="format"/> filled with <paramref name="argument"/>; a message
        /// without a placeholder gets the argument appended.
        /// </summary>
        public static void WriteLine(TraceLevel level, string format, object argument, bool flush = false)
        {
            var message = format != null && format.Contains("{0}")
                ? string.Format(format, argument)
                : format + " " + argument;
            WriteLine(level, message, flush);
        }

        public static void WriteException(Exception exception)
        {
            WriteException(TraceLevel.Error, null, exception, false);
        }

        public static void WriteException(string message, Exception exception, bool flush = false)
        {
            WriteException(TraceLevel.Error, message, exception, flush);
        }

        public static void WriteException(TraceLevel level, string message, Exception exception, bool flush = false)
        {
            var text = string.IsNullOrEmpty(message) ? Convert.ToString(exception) : message + Environment.NewLine + exception;
            WriteLine(level, text, flush);
        }

        public static void Flush()
        {
            lock (Sync)
            {
                try
                {
                    TraceListener?.Flush();
                }
                catch (ObjectDisposedException)
                {
                    // The listener was closed for a crash report; later lines are dropped.
                }
            }
        }

        private static void Write(TraceEventCache cache, TraceEventType type, string filter, string message)
        {
            try
            {
                TraceListener.TraceEvent(cache, filter ?? "Trace", type, 0, message);
            }
            catch (ObjectDisposedException)
            {
                // The listener was closed for a crash report; later lines are dropped.
            }
        }

        private static TraceEventType ToEventType(TraceLevel level)
        {
            switch (level)
            {
                case TraceLevel.Error:
                    return TraceEventType.Error;
                case TraceLevel.Warning:
                    return TraceEventType.Warning;
                case TraceLevel.Verbose:
                    return TraceEventType.Verbose;
                default:
                    return TraceEventType.Information;
            }
        }
    }
}
