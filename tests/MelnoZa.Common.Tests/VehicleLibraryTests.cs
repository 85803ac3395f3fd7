using System;
using System.Globalization;
using System.IO;
using System.Threading;
using Velbebex.Common;
using Xunit;

namespace MelnoZa.Common.Tests
{
    public class VehicleLibraryTests
    {
        [Fact]
        public void Version2Library_KeepsItsEnginesThroughSaveAndLoad()
        {
            string file = Path.Combine(Path.GetTempPath(), "mz-vehicles-" + Guid.NewGuid().ToString("N"));
            File.WriteAllText(file,
                "<?xml version=\"1.0\"?>\n<vehiclelibrary version=\"2.0.0.0\">\n  <makes>\n    <make name=\"Ford\">\n" +
                "      <models>\n        <model name=\"Focus\">\n          <engine name=\"1.6 Duratec\"></engine>\n        </model>\n      </models>\n" +
                "      <engines>\n        <engine name=\"1.6 Duratec\">\n" +
                "          <property name=\"cylindercount\" type=\"int\" value=\"4\"></property>\n" +
                "          <property name=\"compressionratio\" type=\"double\" value=\"10.5\"></property>\n" +
                "        </engine>\n      </engines>\n    </make>\n  </makes>\n</vehiclelibrary>\n");
            // The thread culture is saved here and restored in finally, so a failure while it is
            // de-DE cannot affect other tests.
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            try
            {
                // Both loads pass false as the second argument; the test later expects Readonly to
                // be false.
                VehicleLibrary.Load(file, false);
                // Under de-DE the decimal separator is a comma, so a culture-dependent write of
                // compressionratio 10.5 would differ from what the original culture expects to
                // read.
                Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
                VehicleLibrary.Save(file);
                Thread.CurrentThread.CurrentCulture = culture;
                VehicleLibrary.Load(file, false);

                Assert.False(VehicleLibrary.Readonly);
                // The model names its engine only by name; the assert checks that engine is still
                // reachable after the save and reload.
                Assert.Equal("1.6 Duratec", VehicleLibrary.Makes["Ford"].Models["Focus"].Engines[0].Name);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
                File.Delete(file);
            }
        }
    }
}
