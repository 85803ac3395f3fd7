/*
 * Tests how FeaturesLookup combines a default feature list, an OEM feature list and the
 * application settings. Both lists are built in memory from XML fragments that Xml wraps in a
 * featurelist root, so each test writes only its feature and plugin elements.
 */
using System.IO;
using System.Text;
using MelnoZa.Common.Security;
using Xunit;

namespace MelnoZa.Common.Tests
{
    public class FeaturesLookupTests
    {
        internal static Stream Xml(string body) =>
            new MemoryStream(Encoding.UTF8.GetBytes("<?xml version=\"1.0\"?><featurelist>" + body + "</featurelist>"));

        [Fact]
        public void Sources_AreMerged_DefaultThenOemThenAppSettings()
        {
            // The first stream is the default list and the second the OEM list; "Only" appears
            // just in the default, showing a lower source still answers when no higher one defines
            // the key.
            var lookup = FeaturesLookup.GetInstanceForUnitTesting(
                Xml("<feature name=\"Source\">default</feature><feature name=\"Oem\">default</feature><feature name=\"Only\">default</feature>" +
                    "<feature name=\"AllowedDevices\">4425/1</feature>" +
                    "<plugin name=\"NVH\"><feature name=\"Wizard\">yes</feature><islicensed>NvhEnabled</islicensed></plugin>"),
                Xml("<feature name=\"Source\">oem</feature><feature name=\"Oem\">oem</feature>"));

            // App settings (this project's App.config) win over both files, except the keys kept
            // out of them: AllowedDevices stays as the files give it.
            Assert.Equal("appsettings", lookup.GetFeature("Source"));
            Assert.Equal("oem", lookup.GetFeature("Oem"));
            Assert.Equal("default", lookup.GetFeature("Only"));
            Assert.Equal("4425/1", lookup.GetFeature("AllowedDevices"));
            // A name no source defines returns null rather than throwing.
            Assert.Null(lookup.GetFeature("Missing"));
            // A feature inside a plugin element is looked up as the plugin name, then "
            // plug-in\\", then the feature name.
            Assert.Equal("yes", lookup.GetFeature("NVH plug-in\\Wizard"));
            // The licence expression is found with the lower-case "nvh" for a plugin declared as
            // "NVH".
            Assert.Equal("NvhEnabled", lookup.GetPlugInLicenseExpression("nvh"));
        }

        [Fact]
        public void AnInvalidOemFile_IsIgnored()
        {
            // The OEM stream defines no features, only a plugin also declared in the default list
            // with different case; building the lookup must not throw, and the default features
            // still read.
            var lookup = FeaturesLookup.GetInstanceForUnitTesting(
                Xml("<plugin name=\"NVH\"><islicensed>true</islicensed></plugin><feature name=\"Oem\">default</feature>"),
                Xml("<plugin name=\"nvh\"><islicensed>true</islicensed></plugin>"));

            Assert.Equal("default", lookup.GetFeature("Oem"));
        }
    }
}
