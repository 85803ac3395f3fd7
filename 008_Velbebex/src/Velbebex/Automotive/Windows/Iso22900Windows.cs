/*
 * Discovers installed ISO 22900 APIs on Windows by reading a root description file path from the
 * local machine registry. It deserializes that XML and builds one Iso22900Api for each listed
 * entry whose native library loads.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using Microsoft.Win32;

using Velbebex.Automotive.Iso22900;
using Velbebex.Automotive.Iso22900.Files.RootDescriptionFile;

namespace Velbebex.Automotive.Windows
{
    public class Iso22900Windows : IIso22900ApiProvider
    {
        #region Private Members
        private const string RegKeyVelbebex = @"HKEY_LOCAL_MACHINE\SOFTWARE\D-PDU API";
        private const string RegValueRootDescriptionFile = "Root File";
        #endregion Private Members

        #region Public Methods
        public IEnumerable<Iso22900Api> DiscoverApi()
        {
            var rddFile = (string)Registry.GetValue(RegKeyVelbebex, RegValueRootDescriptionFile, null);

            var serializer = new XmlSerializer(typeof(RootDescriptionFile));

            using (var reader = System.Xml.XmlReader.Create(rddFile))
            {
                var rdd = (RootDescriptionFile)serializer.Deserialize(reader);
                var apis = new List<Iso22900Api>();

                foreach (var rdd_api in rdd.Api)
                {
                    // Only FileLoadException, which NativeFunctionLibrary throws when the DLL
                    // cannot load, is swallowed, so that entry is skipped; any other exception
                    // ends discovery.
                    try
                    {
                        // Remove(0, 6) drops the first six characters of each URI and treats the
                        // rest as the file path.
                        var dllInfo = new FileInfo(rdd_api.LibraryFile.Uri.Remove(0, 6));
                        var library = new NativeFunctionLibrary(dllInfo);
                        var xddInfo = new FileInfo(rdd_api.ModuleDescriptionFile.Uri.Remove(0, 6));
                        var cddInfo = new FileInfo(rdd_api.CableDescriptionFile.Uri.Remove(0, 6));

                        apis.Add(new Iso22900Api(library, xddInfo, cddInfo, rdd_api.ShortName));
                    }
                    catch (FileLoadException) { }
                }

                // Entries that failed to load are simply absent, so the list may be empty.
                return apis;
            }
        }
        #endregion Public methods
    }
}
