/*
 * These tests call CompressionTest's private static LoadPreDefinedEngines through reflection, with
 * the working directory switched to a fresh temporary folder. One test writes a
 * CompressionDefinitions.xml there and the other writes none. Parallel runs are disabled for the
 * assembly because Environment.CurrentDirectory is shared by the whole process, and concurrent
 * tests would read each other's folders. Dispose switches back to the previous directory before
 * deleting the folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CylinderCompression.Tests
{
    /// <summary>
    /// The OEM engine presets the plug-in reads when it starts (CompressionTest.LoadPreDefinedEngines):
    /// CompressionDefinitions.xml in the program's working folder, else the "CompressionDefinitions"
    /// application resource; with neither the plug-in stays in manual cylinder-count mode.
    /// </summary>
    public class PreDefinedEngineTests : IDisposable
    {
        /// <summary>
        /// A unique folder per test instance.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "compression-" + Guid.NewGuid().ToString("N"));

        /// <summary>
        /// Captured when the instance is created, before the constructor changes the directory.
        /// </summary>
        private readonly string _previousFolder = Environment.CurrentDirectory;

        public PreDefinedEngineTests()
        {
            Directory.CreateDirectory(_folder);
            Environment.CurrentDirectory = _folder;
        }

        public void Dispose()
        {
            Environment.CurrentDirectory = _previousFolder;
            Directory.Delete(_folder, true);
        }

        private static List<PreDefinedEngine> LoadPreDefinedEngines()
        {
            // The method takes no parameters and is static, so it is invoked with a null target
            // and no arguments.
            var load = typeof(CompressionTest).GetMethod("LoadPreDefinedEngines", BindingFlags.NonPublic | BindingFlags.Static);
            return (List<PreDefinedEngine>)load.Invoke(null, null);
        }

        [Fact]
        public void PresetsComeFromCompressionDefinitionsXml()
        {
            // The root element ArrayOfPreDefinedEngine is the name XmlSerializer uses for a list
            // of PreDefinedEngine. The second engine leaves out the thresholds and
            // DontPromptForThrottle, so it exercises the defaults.
            File.WriteAllText(Path.Combine(_folder, "CompressionDefinitions.xml"),
@"<?xml version=""1.0""?>
<ArrayOfPreDefinedEngine xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance"" xmlns:xsd=""http://www.w3.org/2001/XMLSchema"">
  <PreDefinedEngine>
    <Number>101</Number>
    <Name>1.6 petrol</Name>
    <CylinderCount>4</CylinderCount>
    <FiringOrderString>1-3-4-2</FiringOrderString>
    <CompressionRatio>10.5</CompressionRatio>
    <Displacement>0.4</Displacement>
    <AbsoluteBaseThreshold>900000</AbsoluteBaseThreshold>
    <LowThreshold>0.67</LowThreshold>
    <VeryLowThreshold>0.4</VeryLowThreshold>
    <SensorVolume>0.005</SensorVolume>
    <DontPromptForThrottle>true</DontPromptForThrottle>
  </PreDefinedEngine>
  <PreDefinedEngine>
    <Number>102</Number>
    <Name>3.0 V6 diesel</Name>
    <CylinderCount>6</CylinderCount>
    <FiringOrderString>1-4-3-6-2-5</FiringOrderString>
    <CompressionRatio>16.8</CompressionRatio>
    <Displacement>0.5</Displacement>
    <FudgeFactor>1.1</FudgeFactor>
  </PreDefinedEngine>
</ArrayOfPreDefinedEngine>");

            var engines = LoadPreDefinedEngines();

            // ToString gives the engine's Name.
            Assert.Equal(new[] { "1.6 petrol", "3.0 V6 diesel" }, engines.ConvertAll(e => e.ToString()));
            var petrol = engines[0];
            Assert.Equal(101, petrol.Number);
            Assert.Equal(4, petrol.CylinderCount);
            // FireOrder is zero-based: each number in "1-3-4-2" minus one gives 0, 2, 3, 1.
            Assert.Equal(new[] { 0, 2, 3, 1 }, petrol.FireOrder.ToArray());
            Assert.Equal(0.67, petrol.LowThreshold);
            Assert.True(petrol.DontPromptForThrottle);
            var diesel = engines[1];
            Assert.Equal("1-4-3-6-2-5", diesel.FiringOrderString);
            Assert.Equal(16.8, diesel.CompressionRatio);
            Assert.Equal(1.1f, diesel.FudgeFactor);
            // The omitted element reads as false.
            Assert.False(diesel.DontPromptForThrottle);
        }

        [Fact]
        public void WithoutDefinitions_ThereAreNoPresets()
        {
            // With no file in the folder, the test expects null, not an empty list.
            Assert.Null(LoadPreDefinedEngines());
        }
    }
}
