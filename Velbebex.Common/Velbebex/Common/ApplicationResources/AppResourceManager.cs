/*
 * Finds localized strings by bundle and key across an ordered list of assemblies fixed at
 * construction. The constructor builds that list once and puts accepted OEM assemblies first, so
 * their strings take priority. GetString then asks each ResourceManager of the bundle in that
 * order and returns the first non-null value. GetBundle creates the managers for a bundle on its
 * first request and keeps them for the life of the object.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using Velbebex.Common.Preferences;

namespace Velbebex.Common.ApplicationResources
{
    /// <summary>
    /// Looks a bundle's strings up in the OEM resource assemblies (files beside the program
    /// matching a pattern, accepted only when signed with the program's public key), then in the
    /// program's assembly, then in the assembly holding the default bundles. A bundle named B is
    /// any manifest resource "*.B.resources" of those assemblies.
    /// </summary>
    public class AppResourceManager : IAppResourceManager
    {
        /// <summary>
        /// The order of this array is the lookup priority; earlier assemblies win.
        /// </summary>
        private readonly Assembly[] _assemblies;
        private readonly Dictionary<string, ResourceManager[]> _bundles = new Dictionary<string, ResourceManager[]>();

        public AppResourceManager(Assembly applicationAssembly, Assembly providerAssembly, string oemAssemblyPattern, byte[] publicKey)
        {
            var assemblies = new List<Assembly>();
            var folder = ApplicationPaths.ExecutableDirectory;
            if (!string.IsNullOrEmpty(oemAssemblyPattern) && Directory.Exists(folder))
            {
                // Sorting the names case-insensitively fixes the order among several OEM
                // assemblies, so the same set of files always gives the same winner.
                foreach (var file in Directory.GetFiles(folder, oemAssemblyPattern).OrderBy(f => f, StringComparer.OrdinalIgnoreCase))
                {
                    try
                    {
                        var name = AssemblyName.GetAssemblyName(file);
                        // A missing key on either side counts as empty, so an unsigned OEM
                        // assembly is accepted only when publicKey is also null or empty.
                        if ((name.GetPublicKey() ?? new byte[0]).SequenceEqual(publicKey ?? new byte[0]))
                            assemblies.Add(Assembly.LoadFrom(file));
                        else
                            Tracer.WriteLine(TraceLevel.Warning, "OEM resources in " + file + " are not signed with the program's key; ignored.");
                    }
                    catch (Exception ex) when (ex is IOException || ex is BadImageFormatException || ex is System.Security.SecurityException)
                    {
                        // Only I/O, bad-image and security errors are traced and skipped; any
                        // other exception from reading a file ends the constructor.
                        Tracer.WriteException(TraceLevel.Warning, "OEM resources could not be loaded from " + file, ex);
                    }
                }
            }
            assemblies.Add(applicationAssembly);
            if (providerAssembly != applicationAssembly)
                assemblies.Add(providerAssembly);
            // Null application or provider assemblies are dropped here, after the equality check,
            // so either or both may be null without failing.
            _assemblies = assemblies.Where(a => a != null).ToArray();
        }

        public string GetString(string bundle, string key, bool logMessages = true)
        {
            foreach (var manager in GetBundle(bundle))
            {
                try
                {
                    // ResourceManager.GetString looks in the current UI culture and falls back
                    // through its parent cultures to the neutral resources.
                    var value = manager.GetString(key);
                    if (value != null)
                        return value;
                }
                catch (MissingManifestResourceException)
                {
                    // No resources for the current culture or its parents in this set.
                }
            }
            // Reached when no manager has the key or the bundle has no managers at all; callers
            // then get null.
            if (logMessages)
                Tracer.WriteLine(TraceLevel.Warning, "Resource '" + bundle + "/" + key + "' not found.");
            return null;
        }

        private ResourceManager[] GetBundle(string bundle)
        {
            // The lock makes concurrent first requests for one bundle build and store its managers
            // only once.
            lock (_bundles)
            {
                ResourceManager[] managers;
                if (!_bundles.TryGetValue(bundle, out managers))
                {
                    // The match is ordinal and case-sensitive, and the base name is the resource
                    // name minus .resources: for bundle Strings, a resource named
                    // App.Strings.resources gives the base name App.Strings.
                    var suffix = "." + bundle + ".resources";
                    managers = _assemblies
                        .SelectMany(a => a.GetManifestResourceNames()
                            .Where(r => r.EndsWith(suffix, StringComparison.Ordinal))
                            .Select(r => new ResourceManager(r.Substring(0, r.Length - ".resources".Length), a)))
                        .ToArray();
                    // A bundle found in no assembly is cached as an empty array, so its assemblies
                    // are not searched again.
                    _bundles[bundle] = managers;
                }
                return managers;
            }
        }
    }
}
