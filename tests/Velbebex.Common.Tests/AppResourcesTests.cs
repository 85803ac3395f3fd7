/*
 * Builds an OEM resource assembly on disk at run time and points AppResources at it with a file
 * pattern. It checks that OEM strings win over the program's own, that program-only names still
 * resolve, and that unknown names give null. The test assembly's own resources supply ProgramOnly.
 */
using System;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;
using Xunit;

namespace Velbebex.Common.Tests
{
    public class AppResourcesTests
    {
        /// <summary>Writes an OEM resource assembly holding one string table into <paramref name="folder"/>.</summary>
        private static void WriteOemAssembly(string folder, string fileName, string key, string value)
        {
            // The assembly and module are both named after the file without its extension. The
            // string table is stored as "<name>.Strings.resources", and Greeting is then found
            // under that name.
            var name = new AssemblyName(Path.GetFileNameWithoutExtension(fileName));
            // AssemblyBuilderAccess.Save together with a directory lets builder.Save write the
            // module file into that folder.
            var builder = AppDomain.CurrentDomain.DefineDynamicAssembly(name, AssemblyBuilderAccess.Save, folder);
            var module = builder.DefineDynamicModule(name.Name, fileName);
            var writer = module.DefineResource(name.Name + ".Strings.resources", "OEM strings");
            writer.AddResource(key, value);
            builder.Save(fileName);
        }

        [Fact]
        public void OemResourcesOverrideTheProgramsAndMissingNamesGiveNull()
        {
            var folder = Path.Combine(Path.GetTempPath(), "oem-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            // The random suffix gives each run a file name never used before, while still matching
            // PDOem*.dll.
            WriteOemAssembly(folder, "PDOem" + Guid.NewGuid().ToString("N") + ".dll", "Greeting", "Hello from the OEM");

            AppResources.Initialise("Velbebex.Common.Tests", Path.Combine(folder, "PDOem*.dll"));

            Assert.Equal("Hello from the OEM", AppResources.GetString("Greeting"));
            // With these two flags a name found only in the program's resources is returned, and a
            // missing name gives null.
            Assert.Equal("Only the program has this", AppResources.GetString("ProgramOnly", true, false));
            Assert.Null(AppResources.GetString("NoSuchResource", true, false));
            // The same resource is also available as a stream whose text matches the string.
            using (var reader = new StreamReader(AppResources.GetResourceStream("ProgramOnly", true)))
                Assert.Equal("Only the program has this", reader.ReadToEnd());
        }
    }
}
