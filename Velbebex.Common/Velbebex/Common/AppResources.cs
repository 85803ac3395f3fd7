using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Text;
using Velbebex.Common.Preferences;

namespace Velbebex.Common
{
    /// <summary>
    /// The program's strings, images, icons and data streams, looked up by name in the
    /// program's own <c>&lt;application&gt;.Properties.Resources</c>; an OEM resource assembly
    /// beside the program (file names matching the pattern given to <see cref="Initialise"/>)
    /// overrides any of them. A name found nowhere gives null, so callers can fall back.
    /// </summary>
    public static class AppResources
    {
        // OEM resource sets first, then the application's own.
        private static ResourceManager[] _managers = new ResourceManager[0];

        /// <param name="applicationName">Name of the program's assembly, whose
        /// "<paramref name="applicationName"/>.Properties.Resources" holds the defaults.</param>
        /// <param name="oemAssemblyPattern">File pattern of the OEM resource assemblies, relative to
        /// the program's folder (e.g. "PDOem*.dll").</param>
        public static void Initialise(string applicationName, string oemAssemblyPattern)
        {
            var managers = new List<ResourceManager>();
            if (!string.IsNullOrEmpty(oemAssemblyPattern))
            {
                var folder = Path.Combine(ApplicationPaths.ExecutableDirectory, Path.GetDirectoryName(oemAssemblyPattern) ?? string.Empty);
                var files = Directory.Exists(folder) ? Directory.GetFiles(folder, Path.GetFileName(oemAssemblyPattern)) : new string[0];
                Array.Sort(files, StringComparer.OrdinalIgnoreCase);
                foreach (var file in files)
                {
                    try
                    {
                        var assembly = Assembly.LoadFrom(file);
                        foreach (var resource in assembly.GetManifestResourceNames().Where(r => r.EndsWith(".resources", StringComparison.Ordinal)))
                        {
                            managers.Add(new ResourceManager(resource.Substring(0, resource.Length - ".resources".Length), assembly));
                        }
                        Tracer.WriteLine(TraceLevel.Info, "OEM resources loaded from " + file);
                    }
                    catch (Exception ex) when (ex is IOException || ex is BadImageFormatException || ex is System.Security.SecurityException)
                    {
                        Tracer.WriteException(TraceLevel.Warning, "OEM resources could not be loaded from " + file, ex);
                    }
                }
            }

            var application = FindAssembly(applicationName);
            if (application != null)
                managers.Add(new ResourceManager(applicationName + ".Properties.Resources", application));
            else
                Tracer.WriteLine(TraceLevel.Warning, "Application assembly " + applicationName + " not found for resources.");

            _managers = managers.ToArray();
        }

        /// <param name="name">Resource name, relative to the resource sets' base names.</param>
        /// <param name="isRelativePath">Kept for the callers; every name is relative to the base names.</param>
        /// <param name="logMessages">Trace a name that is not found.</param>
        public static string GetString(string name, bool isRelativePath = true, bool logMessages = true)
        {
            return Find(name, logMessages) as string;
        }

        public static Image GetImage(string name)
        {
            var value = Find(name, true);
            var bytes = value as byte[];
            return bytes != null ? Image.FromStream(new MemoryStream(bytes)) : value as Image;
        }

        public static Icon GetIcon(string name)
        {
            var value = Find(name, true);
            if (value is byte[] bytes)
                return new Icon(new MemoryStream(bytes));
            if (value is Bitmap bitmap)
                return Icon.FromHandle(bitmap.GetHicon());
            return value as Icon;
        }

        /// <summary>
        /// The named resource as a stream: a stream or byte array resource as it is, a string
        /// resource as its UTF-8 text. Null when not found.
        /// </summary>
        public static Stream GetResourceStream(string name, bool isRelativePath = true)
        {
            var value = Find(name, false);
            if (value is Stream stream)
                return stream;
            var bytes = ToBytes(value);
            return bytes == null ? null : new MemoryStream(bytes, false);
        }

        public static byte[] GetResourceArray(string name)
        {
            var value = Find(name, true);
            if (value is Stream stream)
            {
                using (stream)
                using (var copy = new MemoryStream())
                {
                    stream.CopyTo(copy);
                    return copy.ToArray();
                }
            }
            return ToBytes(value);
        }

        private static byte[] ToBytes(object value)
        {
            if (value is string text)
                return Encoding.UTF8.GetBytes(text);
            return value as byte[];
        }

        private static object Find(string name, bool logMessages)
        {
            if (name == null)
                return null;
            foreach (var manager in _managers)
            {
                try
                {
                    var value = manager.GetObject(name);
                    if (value != null)
                        return value;
                }
                catch (MissingManifestResourceException)
                {
                    // This set has no resources for the current culture or its parents.
                }
            }
            if (logMessages)
                Tracer.WriteLine(TraceLevel.Warning, "Resource '" + name + "' not found.");
            return null;
        }

        private static Assembly FindAssembly(string name)
        {
            var loaded = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == name);
            if (loaded != null)
                return loaded;
            try
            {
                return Assembly.Load(name);
            }
            catch (IOException)
            {
                return null;
            }
        }
    }
}
