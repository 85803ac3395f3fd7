/*
 * Keeps a static registry of plugin descriptors. FindPlugins must run first, because every other
 * member reads the list that it fills. FindPlugins loads each assembly named in the
 * "EnabledPlugins" feature. It scans each one for concrete types that implement
 * IMelnoZaPluginDescriptor and creates one descriptor instance per type. Lookups by name then find
 * a descriptor or create a plugin from it.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Collections.Generic;
using System.Reflection;
using System.Linq;
using QuavoRix;

using MelnoZa.Common;
using MelnoZa.Common.Security;
using Velbebex.Common;

namespace MelnoZa
{
    public static class PluginLoader
    {
        /// <summary>
        /// Null until FindPlugins runs, and replaced whole on each call.
        /// </summary>
        private static List<IMelnoZaPluginDescriptor> PluginDescriptorList;

        public static IMelnoZaPluginDescriptor[] PluginDescriptors
        {
            get
            {
                // An empty list gives the same empty array unsorted. Otherwise the descriptors are
                // ordered by Title, and each call returns a new array that callers cannot use to
                // change the registry.
                if (PluginDescriptorList.Count == 0) return PluginDescriptorList.ToArray();
                return PluginDescriptorList.OrderBy(hcpd => hcpd.Title).ToArray();
            }
        }

        public static void FindPlugins(string path)
        {
            Tracer.WriteLine(TraceLevel.Info, "PluginLoader.FindPlugins(\"" + path + "\")", true);

            PluginDescriptorList = new List<IMelnoZaPluginDescriptor>();
            DirectoryInfo di = new DirectoryInfo(path);
            // Semicolon-separated names, with empty entries dropped, so "A.dll;;B.dll;" yields
            // two. Only the file name is kept, without its extension, so "B.dll" loads the
            // assembly named "B" through normal probing rather than from the given path. Failed
            // loads go to Catch with Tracer.WriteException.
            PluginDescriptorList = GenerateDestriptorsList(
                FeaturesLookup.GetInstance().GetFeature("EnabledPlugins").Split(";".ToCharArray(), StringSplitOptions.RemoveEmptyEntries)
                    .Select(fileName => new FileInfo(Path.Combine(di.FullName, fileName)))
                    .Select(fileInfo => fileInfo.Name)
                    .Select(Path.GetFileNameWithoutExtension)
                    .Select(AppDomain.CurrentDomain.Load)
                    .Catch(Tracer.WriteException)
            );
            foreach (var d in PluginDescriptorList)
            {
                Tracer.WriteLine(TraceLevel.Info, string.Format("Successfully added \"{0}\".", d.Name), true);
            }
        }

        public static IMelnoZaPluginDescriptor GetDescriptor(string name)
        {
            // Name matching is ordinal and case-sensitive; First throws InvalidOperationException
            // when nothing matches.
            return PluginDescriptorList.First(d => d.Name == name);
        }

        /// <summary>
        /// Creates a Plugin for a given name if the plugin is enabled
        /// </summary>
        /// <param name="name">Name of the plugin</param>
        /// <returns>An instance of the plugin</returns>
        public static IMelnoZaPlugin CreatePlugin(string name)
        {
            Tracer.WriteLine(TraceLevel.Info, $"PluginLoader.CreatePlugin({name})", true);
            // Only descriptors found by FindPlugins can be created here; an unknown name throws
            // just as in GetDescriptor.
            return PluginDescriptorList.First(d => d.Name == name).CreatePlugIn();
        }

        /// <summary>
        /// Creates a Plugin for a given Descriptor even if it is not enabled.
        /// </summary>
        public static IMelnoZaPlugin CreatePlugin(IMelnoZaPluginDescriptor descriptor)
        {
            Tracer.WriteLine(TraceLevel.Info, $"PluginLoader.CreatePlugin({descriptor.Name})", true);
            // Uses the given descriptor directly, without checking the registry.
            return descriptor.CreatePlugIn();
        }

        /// <summary>
        /// Tells if a plugin with given name has been loaded.
        /// </summary>
        /// <param name="name">Name of the plugin</param>
        /// <returns>True if found otherwise false.</returns>
        public static bool FindByName(string name)
        {
            Tracer.WriteLine(TraceLevel.Info, "PluginLoader.FindByTypeName(\"" + name + "\")", true);

            // Returns false rather than throwing, so it can guard GetDescriptor and
            // CreatePlugin(string).
            return PluginDescriptorList.Any(d => d.Name == name);
        }

        private static List<IMelnoZaPluginDescriptor> GenerateDestriptorsList(IEnumerable<Assembly> assemblies)
        {
            var descriptors = new List<IMelnoZaPluginDescriptor>();
            foreach (var assembly in assemblies)
            {
                Type[] types;
                try
                {
                    // If GetTypes throws, for example when dependent types fail to load, the whole
                    // assembly is skipped with a warning.
                    types = assembly.GetTypes();
                }
                catch (Exception ex)
                {
                    Tracer.WriteException(TraceLevel.Warning, "Failed to load plugin " + assembly.FullName, ex, true);
                    types = null;
                }

                if (types != null)
                {
                    var selectedTypes = types
                        .Where(t => !t.IsAbstract)
                        .Where(t => t.GetInterfaces().Contains(typeof(IMelnoZaPluginDescriptor)));
                    if (selectedTypes.ToArray().Length != 0)
                    {
                        descriptors.AddRange(selectedTypes
                            .Select(Activator.CreateInstance)
                            .Cast<IMelnoZaPluginDescriptor>()
                            .Catch(Tracer.WriteException));
                    }
                }
            }


            return descriptors;
        }
    }

}
