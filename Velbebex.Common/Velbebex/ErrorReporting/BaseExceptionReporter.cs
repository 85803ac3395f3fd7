using System;
using System.IO;
using System.IO.Compression;
using System.Reflection;

namespace Velbebex.ErrorReporting
{
    /// <summary>
    /// Builds an error report: a zip in <see cref="OutputFile"/> holding a readme (the exception,
    /// the program and the machine, then whatever was written to <see cref="ReadmeFile"/>) and
    /// each of <see cref="Files"/>.
    /// </summary>
    public class BaseExceptionReporter : IExceptionReporter
    {
        public const string ReadmeFileName = "readme.txt";

        public ReportFiles Files { get; } = new ReportFiles();

        public Exception Exception { get; set; }

        /// <summary>The zipped report, rebuilt by each <see cref="Run"/> and left positioned at its end.</summary>
        public MemoryStream OutputFile { get; } = new MemoryStream();

        /// <summary>Text added to the end of the readme.</summary>
        public TextWriter ReadmeFile { get; } = new StringWriter();

        public virtual void Run()
        {
            OutputFile.SetLength(0);
            using (var zip = new ZipArchive(OutputFile, ZipArchiveMode.Create, true))
            {
                var readme = new StringWriter();
                var entry = Assembly.GetEntryAssembly()?.GetName();
                readme.WriteLine("---------- Application ----------");
                readme.WriteLine("{0} {1}", entry?.Name, entry?.Version);
                readme.WriteLine("{0:u}", DateTime.UtcNow);
                readme.WriteLine("OS: {0}, .NET: {1}", Environment.OSVersion, Environment.Version);
                readme.WriteLine();
                readme.WriteLine("---------- Exception ----------");
                readme.WriteLine(Exception != null ? Exception.ToString() : "None");
                readme.WriteLine();

                foreach (var file in Files)
                {
                    var name = string.IsNullOrEmpty(file.Value) ? Path.GetFileName(file.Key) : file.Value;
                    try
                    {
                        using (var source = new FileStream(file.Key, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
                        using (var target = zip.CreateEntry(name).Open())
                        {
                            source.CopyTo(target);
                        }
                    }
                    catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException || ex is ArgumentException || ex is NotSupportedException)
                    {
                        readme.WriteLine("File '{0}' not included: {1}", file.Key, ex.Message);
                    }
                }

                readme.Write(ReadmeFile.ToString());
                using (var writer = new StreamWriter(zip.CreateEntry(ReadmeFileName).Open()))
                {
                    writer.Write(readme.ToString());
                }
            }
        }
    }
}
