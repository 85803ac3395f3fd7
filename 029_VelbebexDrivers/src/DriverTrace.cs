/*
 * Writes a plain-text trace of driver calls to one file. The constructor opens a StreamWriter, and
 * the call and return methods format function names, arguments and return values into text. Every
 * write runs under one lock and is flushed at once, so the file stays current. TraceCall starts a
 * line without a newline and TraceReturnValue finishes it with "=value". The write methods swallow
 * their exceptions, so tracing problems, including writes after Close has nulled the writer, never
 * reach the caller.
 */
using System;
using System.IO;
using System.Text;

namespace Velbebex.Drivers
{
    public class DriverTrace
    {
        /// <summary>
        /// Shared default directory for every instance. It is used only when the filename given to
        /// the constructor has no directory part, and only if it is set before that constructor
        /// runs.
        /// </summary>
        public static string Path = "";
        private TextWriter traceWriter;
        /// <summary>
        /// Guards traceWriter so that output from concurrent threads is not interleaved and Close
        /// cannot null the writer in the middle of a write.
        /// </summary>
        private readonly object traceWriterLock;

        /// <summary>
        /// The filename is the runtime type's full name plus ".trace". That name contains no path
        /// separator, so Path is prepended when it is set. A null o throws here.
        /// </summary>
        public DriverTrace(object o)
            : this(o.GetType().ToString() + ".trace")
        {
        }

        public DriverTrace(string filename)
        {
            // With Path "logs", the name "a.trace" becomes "logs\a.trace". The name "sub\a.trace"
            // already has a directory part, so it is kept as given.
            if (string.IsNullOrEmpty(System.IO.Path.GetDirectoryName(filename)) && !string.IsNullOrEmpty(Path))
            {
                filename = System.IO.Path.Combine(Path, filename);
            }
            traceWriterLock = new object();
            // StreamWriter(string) creates or overwrites the file. Unlike the write methods, a
            // failure to open it propagates out of the constructor.
            traceWriter = new StreamWriter(filename);
        }

        /// <summary>
        /// Can be called more than once: a second call finds the writer null and does nothing.
        /// </summary>
        public void Close()
        {
            lock (traceWriterLock)
            {
                if (traceWriter != null)
                {
                    traceWriter.Close();
                    traceWriter = null;
                }
            }
        }

        /// <summary>
        /// Writes the text with no newline, so a later TraceReturnValue can complete the same line.
        /// </summary>
        public void TraceCall(string str)
        {
            try
            {
                lock (traceWriterLock)
                {
                    traceWriter.Write(str);
                    traceWriter.Flush();
                }
            }
            catch (Exception) { }
        }

        // The *EA methods 'Expand Arrays' and so display the contents of arrays in the trace.
        public void TraceCallEA(string functionName, params object[] args)
        {
            TraceCall(true, functionName, args);
        }

        public void TraceCall(string functionName, params object[] args)
        {
            TraceCall(false, functionName, args);
        }

        /// <summary>
        /// Builds "name(arg0,arg1,...)" with no newline. For example, ("Open", 3, "x") gives
        /// Open(3,"x"), and no arguments gives "Open()".
        /// </summary>
        private void TraceCall(bool expandArrays, string functionName, params object[] args)
        {
            try
            {
                var sb = new StringBuilder(functionName);
                sb.Append('(');
                if (args.Length > 0)
                    sb.Append(ArgumentToString(args[0], expandArrays));
                for (int i = 1; i < args.Length; i++)
                {
                    sb.Append(',');
                    sb.Append(ArgumentToString(args[i], expandArrays));
                }
                sb.Append(')');
                lock (traceWriterLock)
                {
                    traceWriter.Write(sb);
                    traceWriter.Flush();
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Ends the line here because no "=value" will follow.
        /// </summary>
        public void TraceCallNoReturnValue(string str)
        {
            try
            {
                lock (traceWriterLock)
                {
                    traceWriter.WriteLine(str);
                    traceWriter.Flush();
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Same layout as TraceCall but ends the line. Arrays are never expanded, because the
        /// one-argument ArgumentToString passes false.
        /// </summary>
        public void TraceCallNoReturnValue(string functionName, params object[] args)
        {
            try
            {
                var sb = new StringBuilder(functionName);
                sb.Append('(');
                if (args.Length > 0)
                    sb.Append(ArgumentToString(args[0]));
                for (int i = 1; i < args.Length; i++)
                {
                    sb.Append(',');
                    sb.Append(ArgumentToString(args[i]));
                }
                sb.Append(')');
                lock (traceWriterLock)
                {
                    traceWriter.WriteLine(sb);
                    traceWriter.Flush();
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Appends "=str" and a newline, closing a line started by TraceCall.
        /// </summary>
        public void TraceReturnValue(string str)
        {
            try
            {
                lock (traceWriterLock)
                {
                    traceWriter.Write('=');
                    traceWriter.WriteLine(str);
                    traceWriter.Flush();
                }
            }
            catch (Exception) { }
        }

        public void TraceReturnValue(object o)
        {
            try
            {
                lock (traceWriterLock)
                {
                    traceWriter.Write('=');
                    traceWriter.WriteLine(ArgumentToString(o));
                    traceWriter.Flush();
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Out values come in name/value pairs. For example, (0, "count", 5, "buf", new int[2])
        /// writes "=0 [count=5,buf=Int32[2]]".
        /// </summary>
        public void TraceReturnValue(object o, params object[] outParameters)
        {
            // This check is outside the try, so an odd-length array throws ArgumentException to
            // the caller.
            if (outParameters.Length % 2 != 0)
                throw new ArgumentException("outParameters has to be specified as [string name0,object value0,string name1,object value1,...]", "outParameters");
            try
            {
                lock (traceWriterLock)
                {
                    traceWriter.Write('=');
                    traceWriter.Write(o.ToString());
                    if (outParameters.Length > 0)
                    {
                        var sb = new StringBuilder(" [");
                        if (outParameters[0] is string)
                            sb.Append(ArgumentToString((string)outParameters[0], outParameters[1]));
                        else
                            throw new ArgumentException("name0 is not a string", "outParameters[0]");
                        for (int i = 2; i < outParameters.Length; i += 2)
                        {
                            if (outParameters[i] is string)
                            {
                                sb.Append(',');
                                sb.Append(ArgumentToString((string)outParameters[i], outParameters[i + 1]));
                            }
                            else
                                throw new ArgumentException("name" + i / 2 + " is not a string", "outParameters[" + i + "]");
                        }
                        sb.Append(']');
                        traceWriter.WriteLine(sb);
                    }
                    traceWriter.Flush();
                }
            }
            catch (Exception) { }
        }

        public string ArgumentToString(object argument)
        {
            return ArgumentToString(argument, false);
        }

        /// <summary>
        /// null becomes "null". Strings and StringBuilders are quoted without escaping. Arrays are
        /// expanded or summarised, and anything else uses ToString. If formatting throws, the
        /// result is "&lt;threw ExceptionTypeName&gt;".
        /// </summary>
        public string ArgumentToString(object argument, bool expandArrays)
        {
            var sb = new StringBuilder();
            try
            {
                if (argument == null)
                    sb.Append("null");
                else if (argument is string || argument is StringBuilder)
                {
                    sb.Append('"');
                    sb.Append(argument);
                    sb.Append('"');
                }
                else if (argument is Array)
                {
                    if (expandArrays)
                        sb.Append(ArrayToString((Array)argument));
                    else
                    {
                        // The summary is the element type name plus the total element count. A
                        // byte[16] gives "Byte[16]", and an int[2,3] gives "Int32[6]".
                        sb.Append(((Array)argument).GetType().GetElementType().Name);
                        sb.Append('[');
                        sb.Append(((Array)argument).Length);
                        sb.Append(']');
                    }
                }
                else
                    sb.Append(argument);
            }
            catch (Exception e)
            {
                // Drops the partly built text so that the marker stands alone.
                sb.Length = 0;
                sb.Append("<threw ");
                sb.Append(e.GetType().Name);
                sb.Append('>');
            }
            return sb.ToString();
        }

        /// <summary>
        /// A null name leaves out the "name=" prefix, leaving only the formatted value.
        /// </summary>
        public string ArgumentToString(string name, object argument)
        {
            var sb = new StringBuilder();
            if (name != null)
            {
                sb.Append(name);
                sb.Append('=');
            }
            sb.Append(ArgumentToString(argument));
            return sb.ToString();
        }

        /// <summary>
        /// With the default brackets and comma, {1,2,3} gives "[1,2,3]" and an empty array gives
        /// "[]".
        /// </summary>
        public static string ArrayToString(Array a)
        {
            return ArrayToString(a, '[', ',', ']');
        }

        public static string ArrayToString(Array a, int maxLen)
        {
            return ArrayToString(a, '[', ',', ']', maxLen);
        }

        public static string ArrayToString(Array a, char start, char delimiter, char end)
        {
            var sb = new StringBuilder();
            sb.Append(start);
            if (a.Length > 0)
            {
                sb.Append(a.GetValue(0));
                for (int i = 1; i < a.Length; i++)
                {
                    sb.Append(delimiter);
                    sb.Append(a.GetValue(i));
                }
            }
            sb.Append(end);
            return sb.ToString();
        }

        /// <summary>
        /// Stops silently after maxLen elements with no truncation marker. Ten elements with maxLen
        /// 3 gives the first three in brackets, and a maxLen of 0 or less gives "[]".
        /// </summary>
        public static string ArrayToString(Array a, char start, char delimiter, char end, int maxLen)
        {
            var sb = new StringBuilder();
            sb.Append(start);
            int len = Math.Min(maxLen, a.Length);
            if (len > 0)
            {
                sb.Append(a.GetValue(0));
                for (int i = 1; i < len; i++)
                {
                    sb.Append(delimiter);
                    sb.Append(a.GetValue(i));
                }
            }
            sb.Append(end);
            return sb.ToString();
        }

        public void TraceException(Exception e)
        {
            try
            {
                lock (traceWriterLock)
                {
                    // The leading newline keeps the exception text apart from a call line that
                    // TraceCall may have left open.
                    traceWriter.WriteLine("\n" + e.ToString());
                    traceWriter.Flush();
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Raw text with no newline, written under the same lock and flush rules as the trace
        /// calls.
        /// </summary>
        public void Write(string str)
        {
            try
            {
                lock (traceWriterLock)
                {
                    traceWriter.Write(str);
                    traceWriter.Flush();
                }
            }
            catch (Exception) { }
        }

        public void WriteLine(string str)
        {
            try
            {
                lock (traceWriterLock)
                {
                    traceWriter.WriteLine(str);
                    traceWriter.Flush();
                }
            }
            catch (Exception) { }
        }
    }

}
