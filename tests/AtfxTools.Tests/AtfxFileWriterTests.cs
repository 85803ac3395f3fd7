/*
 * Tests AtfxFileWriter.Save end to end: each test builds an NVH measurement in memory, saves it
 * into its own temporary folder, then reads back the ASAM ODS XML and the binary component file.
 * xUnit makes a new instance of the class for each test, so every test gets a fresh GUID-named
 * folder, and Dispose deletes that folder afterwards. MakeVehicle and MakeMeasurement supply the
 * fixed input, and the tests vary only the channel values, the file names or the recorded data
 * sets. The checks cover channel and unit names, the component file reference, row count, binary
 * offsets, the time zone and a failed relation check.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using AtfxTools;
using AtfxTools.AtfxEnums;
using AtfxTools.WriterInput;
using Xunit;

namespace AtfxTools.Tests
{
    public class AtfxFileWriterTests : IDisposable
    {
        /// <summary>
        /// Every element lookup below goes through this namespace, so the queries only find
        /// elements that the writer puts in it.
        /// </summary>
        private static readonly XNamespace Ods = "http://www.asam.net/ODS/5.3.1/Schema";

        /// <summary>
        /// Only the bare-file-name test creates this folder itself. The other tests rely on Save to
        /// create it when it writes the full paths.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "atfx-tests-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            // Without this guard Directory.Delete would throw whenever a test never got as far as
            // writing anything.
            if (Directory.Exists(folder))
            {
                Directory.Delete(folder, true);
            }
        }

        /// <summary>
        /// No test reads these vehicle values back from the written file; they only have to be
        /// accepted by the constructor and the writer.
        /// </summary>
        private static Vehicle MakeVehicle()
        {
            return new Vehicle("Make", "Model", 2020, "1FUJA6CK14LM94383", TransmissionType.Manual, DriveTrainType.RearWheelDrive,
                EngineConfiguration.Inline, 4, 3.73, "225/45R17", "225/45R17", 1.0, 3.9, 3.9, 1.0,
                1.0, 1.2, 2.5, 1.1, 1.3, null, null, null, null, null, null, null, null, null,
                PulleyRatioType.Diameter, new[] { 3.5, 2.1 });
        }

        /// <summary>
        /// A recording as the NVH plug-in hands it over: the time base, then one NVH box with two
        /// accelerometer channels.
        /// </summary>
        private static NvhData MakeMeasurement(double[] channelA, double[] channelB)
        {
            // The time channel has no values, only a start of 0 and a step of 0.001, so it takes
            // no space in the binary file. The first test's 48-byte check bears this out: 2
            // channels × 3 samples × 8 bytes.
            var time = new RecordedDataSet(
                new List<IComponentData> { ComponentData.Create("Time", (IEnumerable<double>)null, true, startValue: 0.0, difference: 0.001) },
                "Time", "The time intervals of the data collection", UnitType.Time, independentFlag: true);
            // The box, interface and sensor names place these channels in an NVH box; the
            // relation-check test rebuilds this set without them.
            var accelerometers = new RecordedDataSet(
                new List<IComponentData>
                {
                    ComponentData.Create("Channel A", channelA, unitsSymbol: "g"),
                    ComponentData.Create("Channel B", channelB, unitsSymbol: "g")
                },
                "Accelerometer", "Vibration data", UnitType.Acceleration, "Box 1", "Interface 1", "Sensor 1",
                orientation: Orientation.Vertical);

            return new NvhData(new CustomerDetails(string.Empty, string.Empty, string.Empty), "Idle test", MakeVehicle(),
                "Scope 1", new List<RecordedDataSet> { time, accelerometers }, TachInputType.Static, string.Empty,
                new UnitInfo("km/h"), new UnitInfo("Pa"), new UnitInfo("g"), new UnitInfo("RPM"), new UnitInfo("s"), new UnitInfo("gear"));
        }

        [Fact]
        public void Save_WritesTheXmlAndTheBinaryComponentFile()
        {
            var channelA = new[] { 0.5, -0.25, 1.0 };
            var channelB = new[] { 2.0, 4.0, -8.0 };
            var filenames = new AtfxFilenames(Path.Combine(folder, "recording.atfx"), Path.Combine(folder, "recording.bin"));

            AtfxFileWriter.Save(filenames, MakeMeasurement(channelA, channelB), new AtfxFileMetaData("tester", "NVH", "1.2.3"));

            var document = XDocument.Load(filenames.AftxFilename);
            var instances = document.Root.Element(Ods + "instance_data");
            // The expected names are listed in the order the writer emits them, so a change in
            // element order also fails this test.
            Assert.Equal(new[] { "Channel A", "Channel B" }, instances.Elements(Ods + "Channel").Select(c => c.Element(Ods + "Name").Value));
            // Only two units are expected because each distinct unit is written once: "s" for time
            // and "g", which both accelerometer channels share.
            Assert.Equal(new[] { "s", "g" }, instances.Elements(Ods + "Unit").Select(u => u.Element(Ods + "Name").Value));
            // The full path was passed in, but the XML refers to the binary file by its bare name.
            Assert.Equal("recording.bin", document.Root.Element(Ods + "files").Element(Ods + "component").Element(Ods + "filename").Value);
            // Three rows come from the three samples in each channel.
            Assert.Equal("3", instances.Element(Ods + "SubMatrix").Element(Ods + "NumberOfRows").Value);

            // Each explicit local column points at its values in the binary file.
            var binary = File.ReadAllBytes(filenames.SupplementalDataFilename);
            Assert.Equal(6 * sizeof(double), binary.Length);
            // The implicit time column carries no Values element, so it drops out here and only
            // the two accelerometer columns remain.
            var columns = instances.Elements(Ods + "LocalColumn").Where(c => c.Element(Ods + "Values") != null).ToArray();
            // Zip pairs the columns with the expected arrays by position, so Channel A's column
            // must come first in the document.
            foreach (var (column, expected) in columns.Zip(new[] { channelA, channelB }, (c, e) => (c, e)))
            {
                var component = column.Element(Ods + "Values").Element(Ods + "component");
                var offset = int.Parse(component.Element(Ods + "inioffset").Value);
                Assert.Equal("3", component.Element(Ods + "length").Value);
                // Each value is read as an 8-byte double at offset, offset + 8 and offset + 16.
                Assert.Equal(expected, Enumerable.Range(0, 3).Select(i => BitConverter.ToDouble(binary, offset + 8 * i)));
            }
        }

        [Fact]
        public void Save_BareFileNames_WritesIntoTheCurrentFolder()
        {
            Directory.CreateDirectory(folder);
            var previous = Environment.CurrentDirectory;
            // The current directory is process-wide, so the finally block restores it even if Save
            // throws.
            Environment.CurrentDirectory = folder;
            try
            {
                AtfxFileWriter.Save(new AtfxFilenames("recording.atfx", "recording.bin"),
                    MakeMeasurement(new[] { 1.0 }, new[] { 2.0 }), new AtfxFileMetaData());
            }
            finally
            {
                Environment.CurrentDirectory = previous;
            }

            Assert.True(File.Exists(Path.Combine(folder, "recording.atfx")));
            Assert.True(File.Exists(Path.Combine(folder, "recording.bin")));
        }

        [Fact]
        public void Save_WritesTheEnvironmentTimeZone()
        {
            var filenames = new AtfxFilenames(Path.Combine(folder, "recording.atfx"), Path.Combine(folder, "recording.bin"));

            AtfxFileWriter.Save(filenames, MakeMeasurement(new[] { 1.0 }, new[] { 2.0 }), new AtfxFileMetaData());

            var environment = XDocument.Load(filenames.AftxFilename).Root.Element(Ods + "instance_data").Element(Ods + "Environment");
            // With ?. a missing TimeZone element gives null and fails as a value mismatch rather
            // than a NullReferenceException.
            Assert.Equal("GMT", environment.Element(Ods + "TimeZone")?.Value);
        }

        [Fact]
        public void Save_MeasurementWithoutNvhBox_FailsTheRelationCheck()
        {
            // The test equipment must hold at least one NVH box.
            var measurement = MakeMeasurement(new[] { 1.0 }, new[] { 2.0 });
            // The same component data is reused, but without the box, interface and sensor names,
            // so no NVH box exists.
            var unboxed = new RecordedDataSet(measurement.RecordedDataSets[1].ComponentData, "Accelerometer", "Vibration data", UnitType.Acceleration);
            var data = new NvhData(measurement.CustomerDetails, measurement.TestNotes, measurement.Vehicle, measurement.Scope,
                new List<RecordedDataSet> { measurement.RecordedDataSets[0], unboxed }, TachInputType.Static, string.Empty,
                measurement.SpeedUnitInfo, measurement.SoundPressureUnitInfo, measurement.AccelerationUnitInfo,
                measurement.RpmUnitInfo, measurement.TimeUnitInfo, measurement.GearUnitInfo);
            var filenames = new AtfxFilenames(Path.Combine(folder, "recording.atfx"), Path.Combine(folder, "recording.bin"));

            // Assert.Throws passes only for exactly this exception type, not for a subclass of it.
            var error = Assert.Throws<AtfxWriterException>(() => AtfxFileWriter.Save(filenames, data, new AtfxFileMetaData()));

            // The message has to name the relation that failed the check.
            Assert.Contains("TestEquipment.NvhBoxes", error.Message);
        }
    }
}
