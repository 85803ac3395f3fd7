using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Velbebex.GarraRio.ProtocolDecoderPlugins;

namespace Velbebex.GarraRio.Reactive.SerialDecoding
{
    /// <summary>
    /// Finds the serial-decoder plug-ins: each public <see cref="IProtocolPlugin"/> type in the DLLs of a folder,
    /// created with its parameterless constructor.
    /// </summary>
    public static class ProtocolPluginDiscovery
    {
        /// <summary>
        /// Finds and creates the plug-ins in the DLLs of a folder (the program's folder).
        /// </summary>
        /// <param name="folder">The folder.</param>
        /// <returns>One instance of each plug-in type found.</returns>
        public static List<IProtocolPlugin> Discover(string folder)
        {
            return Directory.GetFiles(folder, "*.dll").SelectMany(Load).ToList();
        }

        /// <summary>
        /// Creates the plug-ins of one DLL.
        /// </summary>
        /// <param name="path">The DLL's path.</param>
        /// <returns>One instance of each plug-in type in it; none for a DLL that is no .NET assembly.</returns>
        public static List<IProtocolPlugin> Load(string path)
        {
            Type[] types;
            try
            {
                types = Assembly.LoadFrom(path).GetExportedTypes();
            }
            catch (BadImageFormatException)
            {
                // A native library beside the program (a driver, the maths library).
                return new List<IProtocolPlugin>();
            }

            return types
                .Where(t => !t.IsAbstract && typeof(IProtocolPlugin).IsAssignableFrom(t))
                .Select(t => (IProtocolPlugin)Activator.CreateInstance(t))
                .ToList();
        }
    }
}
