/*
 * Finds, prepares and lazily loads the program's vehicle type definitions, keeping the parsed
 * result and its load state in static fields. Reading VehicleTypesDefinitions runs a fixed
 * sequence: create the Default and Custom folders, write the default definitions file from an
 * embedded resource until that succeeds once, move any file left in the old user-data root into
 * the Unused folder, then load. Loading prefers the Custom file over the Default one and passes
 * the embedded resource as an import stream; when neither file exists it falls back to the
 * resource alone. Most file and resource failures are traced as warnings or swallowed rather than
 * thrown.
 */
using System;
using System.IO;
using System.Xml;

using QuavoRix;
using QuavoRix.Streams;

using ICSharpCode.SharpZipLib.Zip;

using Velbebex.Automotive.VehicleTypeDefinitionTrees;
using Velbebex.Common;
using Velbebex.Common.Preferences;

using Linq = System.Linq;
using Velbebex.Common.ExtensionMethods;

namespace NoiseVibrationHarshness
{
    public static class VehicleTypeDefinitions
    {
        private const string FileName = "Vehicle type definitions.xml";
        private const string UnencryptedResourceWarning = "N5041";
        private const string ResourceFetchWarning = "N5042";

        /// <summary>
        /// Null until the first successful load; a later failed load or
        /// InvalidateVehicleTypeDefinitions leaves the previous value in place.
        /// </summary>
        private static Velbebex.Automotive.VehicleTypeDefinitions.VehicleTypes vehicleTypes;
        /// <summary>
        /// Becomes true only when WriteResourceDefinitionsFile succeeds. While false, every read of
        /// VehicleTypesDefinitions retries the write; once true, the default file is not written
        /// again in this process, even if it is deleted.
        /// </summary>
        private static bool defaultFileWritten;
        /// <summary>
        /// A load is attempted only while this equals NotYetLoaded. Loaded, LastLoadFailed and
        /// NoVehicleTypeDefinitionsPresent all stop further attempts until
        /// InvalidateVehicleTypeDefinitions resets it.
        /// </summary>
        private static VehicleTypeDefinitionsLoadedState loadedState;

        /// <summary>
        /// The folders are created first because saving the default file into a missing Default
        /// folder would fail. Every read repeats the folder and file checks, even after a
        /// successful load, and returns null if nothing was ever loaded.
        /// </summary>
        public static Velbebex.Automotive.VehicleTypeDefinitions.VehicleTypes VehicleTypesDefinitions
        {
            get
            {
                EnsureDirectoriesExist();
                WriteDefaultVehicleTypeDefinitionsFileIfNecessary();
                MoveOldVehicleTypeDefinitionsFileIfNecessary();
                LoadVehicleTypeDefinitionsIfNecessary();
                return vehicleTypes;
            }
        }

        public static VehicleTypeDefinitionsLoadedState VehicleTypeDefinitionsLoadedState
        {
            get => loadedState;
            private set => loadedState = value;
        }

        /// <summary>
        /// Gets the folder for the default definitions.
        /// </summary>
        public static string DefaultVehicleTypeDefinitionDirectory => GetUserDataPath( "Default" );

        /// <summary>
        /// Gets the folder for users' own custom definitions.
        /// </summary>
        public static string CustomVehicleTypeDefinitionDirectory => GetUserDataPath( "Custom" );

        /// <summary>
        /// Destination for a definitions file found in the old user-data root, together with a note
        /// explaining where custom files now belong.
        /// </summary>
        public static string UnusedVehicleTypeDefinitionDirectory => GetUserDataPath( "Unused" );

        /// <summary>
        /// Gets the full path additionally combined with the default vehicle type definition filename.
        /// </summary>
        public static string DefaultVehicleTypeDefinitionFileWithPath => Path.Combine( DefaultVehicleTypeDefinitionDirectory, FileName );

        /// <summary>
        /// Gets the full path additionally combined with the custom definition filename.
        /// </summary>
        public static string CustomVehicleTypeDefinitionFileWithPath => Path.Combine( CustomVehicleTypeDefinitionDirectory, FileName );

        /// <summary>
        /// Gets the old path additionally combined with the vehicle type definition filename.
        /// </summary>
        public static string OldUserDataRootVehicleTypeDefinitionFileWithPath => Path.Combine( ApplicationPaths.LocalUserData, FileName );

        public static string UnusedVehicleTypeDefinitionFileWithPath
            => Path.Combine( UnusedVehicleTypeDefinitionDirectory, FileName );

        /// <summary>
        /// Gets the full path in the user data folder combined with the given file name.
        /// </summary>
        /// <param name="relativeDataPath">The file name added on the end of the full path.</param>
        private static string GetUserDataPath( string relativeDataPath )
        {
            return Path.Combine( ApplicationPaths.LocalUserData, relativeDataPath );
        }

        /// <summary>
        /// Indicates that vehicle type definitions must be reloaded
        /// </summary>
        public static void InvalidateVehicleTypeDefinitions()
        {
            // Only resets the state. The next read of VehicleTypesDefinitions reloads, and until
            // then vehicleTypes still holds the old data.
            VehicleTypeDefinitionsLoadedState = VehicleTypeDefinitionsLoadedState.NotYetLoaded;
        }

        /// <summary>
        /// Public so callers can trigger the default file write before the first read; the outcome
        /// is remembered in defaultFileWritten.
        /// </summary>
        public static void WriteDefaultVehicleTypeDefinitionsFileIfNecessary()
        {
            if( !defaultFileWritten )
            {
                defaultFileWritten = WriteResourceDefinitionsFile( DefaultVehicleTypeDefinitionFileWithPath );
            }
        }

        private static void EnsureDirectoriesExist()
        {
            TryCreateDirectory( DefaultVehicleTypeDefinitionDirectory );
            TryCreateDirectory( CustomVehicleTypeDefinitionDirectory );
        }

        /// <summary>
        /// CreateDirectory does nothing when the folder already exists. A failure is only traced,
        /// so later steps run anyway and meet their own errors.
        /// </summary>
        private static void TryCreateDirectory( string aFolderName )
        {
            try
            {
                Directory.CreateDirectory( aFolderName );
            }
            catch( Exception )
            {
                Tracer.WriteLine( System.Diagnostics.TraceLevel.Warning,
                    "Unable to create directory: " + aFolderName, true );
            }
        }

        /// <summary>
        /// This function moves the vehicle type definitions if necessary, preparing to load vehicle type definitions.
        /// </summary>
        private static void MoveOldVehicleTypeDefinitionsFileIfNecessary()
        {
            // The old location is the user-data root itself, the parent of the Default, Custom and
            // Unused folders.
            var cj = OldUserDataRootVehicleTypeDefinitionFileWithPath;
            if( File.Exists( cj ) )
            {
                TryCreateDirectory( UnusedVehicleTypeDefinitionDirectory );
                var dm = Path.Combine( UnusedVehicleTypeDefinitionDirectory, "Note on vehicle type definition files.txt" );
                try
                {
                    // Failing to write the note is traced and does not stop the move below.
                    File.WriteAllText( dm, "Custom vehicle type definition files must now be placed in the Custom folder." );
                }
                catch( Exception )
                {
                    Tracer.WriteLine( System.Diagnostics.TraceLevel.Warning, "Unable to create file: " + dm, true );
                }

                try
                {
                    // File.Move throws when the destination already exists; that case is only
                    // traced, and the old file stays where it is.
                    File.Move( cj, UnusedVehicleTypeDefinitionFileWithPath );
                }
                catch( Exception )
                {
                    Tracer.WriteLine( System.Diagnostics.TraceLevel.Warning,
                        "Unable to move old file into Unused folder: " + cj, true );
                }
            }
        }

        /// <summary>
        /// Loads the vehicle type definitions from XML into the vehicle types data structure.
        /// </summary>
        private static void LoadVehicleTypeDefinitionsIfNecessary()
        {
            if( VehicleTypeDefinitionsLoadedState == VehicleTypeDefinitionsLoadedState.NotYetLoaded )
            {
                // Custom takes precedence: if both files exist, the Custom file is loaded and the
                // Default file is ignored.
                var cg = DefaultVehicleTypeDefinitionFileWithPath;
                if( File.Exists( CustomVehicleTypeDefinitionFileWithPath ) )
                {
                    cg = CustomVehicleTypeDefinitionFileWithPath;
                }

                if( File.Exists( cg ) )
                {
                    using( var ch = new FileStream( cg, FileMode.Open, FileAccess.Read ) )
                    {
                        // The resource stream may be null and is passed as the optional import
                        // source. The return skips the resource-only fallback even when this load
                        // fails, so a broken Custom file ends in LastLoadFailed rather than
                        // falling back.
                        using( var ci = OpenEncryptedResourceStream() )
                        {
                            LoadVehicleTypeDefinitions( ch, cg, ci );
                            return;
                        }
                    }
                }

                // Reached only when neither the Custom file nor the Default file exists.
                CheckUnencryptedResourceForVehicleTypeDefinitions();
            }
        }

        /// <summary>
        /// If the vehicle type definitions are still not loaded, this function attempts to use the resource in the assembly.
        /// </summary>
        private static void CheckUnencryptedResourceForVehicleTypeDefinitions()
        {
            // Stays false if the resource is missing, throws, or fails to parse. In the last case
            // LoadVehicleTypeDefinitions sets LastLoadFailed, and the block below then replaces it
            // with NoVehicleTypeDefinitionsPresent.
            var hd = false;

            try
            {
                using( var hg = OpenEncryptedResourceStream() )
                {
                    if( hg != null )
                    {
                        hd = LoadVehicleTypeDefinitions( hg );
                    }
                }
            }
            catch
            {
            }

            if( !hd )
            {
                VehicleTypeDefinitionsLoadedState = VehicleTypeDefinitionsLoadedState.NoVehicleTypeDefinitionsPresent;
            }
        }

        /// <summary>
        /// Returns a stream over one entry of a zip archive held in the application resources, or
        /// null on any failure. A name is computed at runtime from the local integer array and used
        /// both as the resource name and as the zip entry name.
        /// </summary>
        private static DisposeActionStream OpenEncryptedResourceStream()
        {
            DisposeActionStream co = null;
            Stream resourceStream = null;
            ZipFile zipFile = null;
            Stream cq = null;
            try
            {
                int[] cb = { 30, 229, 60, 232, 24 };
                // The generator is seeded from elements of the array, and each element is then
                // XORed with its next output before being read as a character.
                var cc = new ZxRandom( ( cb[ 1 ] >> 4 ) + 1 + ( 623 * ( cb[ 2 ] - cb[ 0 ] ) ) );
                for( var cd = 0; cd < cb.Length; cd++ )
                {
                    var ce = cb[ cd ] ^ cc.Next( ( ( cd | 7 ) & 1 ) << 8 );
                    cb[ cd ] = ce;
                }

                string cf;
                cf = new string( Linq.Enumerable.ToArray( Linq.Enumerable.Select( cb, aValue => ( char )aValue ) ) );
                resourceStream = Velbebex.Common.AppResources.GetResourceStream( cf, true );
                if( resourceStream != null )
                {
                    zipFile = new ZipFile( resourceStream );
                    var cr = zipFile.GetEntry( cf );
                    // The entry is opened only when it passes IsEncryptedToASufficientStandard.
                    // Otherwise a warning is traced and null is returned.
                    if( cr.IsEncryptedToASufficientStandard() )
                    {
                        zipFile.Password = EncryptedResourcePasswordGenerator.Generate();
                        cq = zipFile.GetInputStream( cr );
                        // Ownership moves to the returned wrapper: disposing it also disposes the
                        // zip file and the resource stream. Every caller in this class therefore
                        // opens it inside a using block.
                        co = new DisposeActionStream( cq, null,
                            ( Stream aStream, Exception aException, ref bool aIgnoreError ) =>
                            {
                                ( ( IDisposable )zipFile ).Dispose();
                                resourceStream.Dispose();
                            } );
                    }
                    else
                    {
                        Tracer.WriteLine( System.Diagnostics.TraceLevel.Warning, UnencryptedResourceWarning, true );
                    }
                }
            }
            catch
            {
                // Any exception yields null, including one thrown after the wrapper was created,
                // and traces ResourceFetchWarning.
                co = null;
                Tracer.WriteLine( System.Diagnostics.TraceLevel.Warning, ResourceFetchWarning, true );
            }

            // No wrapper owns the partly opened objects here, so they are released directly. Each
            // one may still be null depending on where the failure occurred.
            if( co == null )
            {
                cq?.Dispose();
                ( ( IDisposable )zipFile )?.Dispose();
                resourceStream?.Dispose();
            }

            return co;
        }

        /// <summary>
        /// Returns null when the resource is unavailable or its XML fails to parse; both cases are
        /// swallowed.
        /// </summary>
        private static XmlDocument LoadResourceXmlDocument()
        {
            XmlDocument cj = null;

            try
            {
                using( var ck = OpenEncryptedResourceStream() )
                {
                    if( ck != null )
                    {
                        var cl = new XmlDocument();
                        cl.Load( ck );
                        cj = cl;
                    }
                }
            }
            catch
            {
            }

            return cj;
        }

        /// <summary>
        /// The saved file holds import section directives in place of private sections. When
        /// LoadVehicleTypeDefinitionsIfNecessary loads a file, it supplies the resource stream as
        /// the import source. Returns false on any failure, which leaves defaultFileWritten false
        /// so the write is retried.
        /// </summary>
        private static bool WriteResourceDefinitionsFile( string aFileNameWithPath )
        {
            try
            {
                var cr = LoadResourceXmlDocument();
                if( cr != null )
                {
                    VehicleTypesXmlReader.ReplacePrivateSectionsWithImportSectionDirectives( cr );
                    cr.Save( aFileNameWithPath );

                    return true;
                }
            }
            catch
            {
            }

            return false;
        }

        /// <summary>
        /// This function loads in the new VehicleTypeDefinitions object to the instance object.
        /// </summary>
        /// <param name="aStream">Input XML Stream to load in the vehicle type definitions.</param>
        /// <param name="aOptionalFileNameWithPath">Optional file name with path that is only used for trace messages..</param>
        /// <param name="aOptionalImportStream">Optional import XML Stream to read vehicle type definitions that are being imported into the aTopLevelDefinition XML Stream.</param>
        /// <returns>True if the aStream is valid to load into the vehicle type definitions data structure.</returns>
        private static bool LoadVehicleTypeDefinitions( Stream aStream, string aOptionalFileNameWithPath = null, Stream aOptionalImportStream = null )
        {
            // Returns true only when VehicleTypes.Load succeeds. The current UI culture name is
            // passed so the loader can choose localized text.
            var ch = false;
            try
            {
                var ci = System.Threading.Thread.CurrentThread.CurrentUICulture.Name;
                vehicleTypes = Velbebex.Automotive.VehicleTypeDefinitions.VehicleTypes.Load( aStream, aOptionalImportStream, ci );
                VehicleTypeDefinitionsLoadedState = VehicleTypeDefinitionsLoadedState.Loaded;
                ch = true;
                if( aOptionalFileNameWithPath != null )
                {
                    Tracer.WriteLine( System.Diagnostics.TraceLevel.Info,
                        "Loaded \"" + aOptionalFileNameWithPath + "\" successfully.",
                        true );
                }
                else
                {
                    Tracer.WriteLine( System.Diagnostics.TraceLevel.Info,
                        "Vehicle type definitions are present.",
                        true );
                }
            }
            catch( Exception cj )
            {
                // On failure vehicleTypes is not overwritten, so any earlier definitions remain
                // readable through VehicleTypesDefinitions.
                VehicleTypeDefinitionsLoadedState = VehicleTypeDefinitionsLoadedState.LastLoadFailed;
                if( aOptionalFileNameWithPath != null )
                {
                    Tracer.WriteException( System.Diagnostics.TraceLevel.Error,
                        "Loading \"" + aOptionalFileNameWithPath + "\" failed.",
                        cj,
                        true );
                }
                else
                {
                    Tracer.WriteException( System.Diagnostics.TraceLevel.Error,
                        "Accessing vehicle type definitions failed.",
                        cj,
                        true );
                }
            }

            return ch;
        }
    }
}
